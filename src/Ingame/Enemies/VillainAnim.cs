/*
 * Drives a networked villain cutscene character and its dialogue in a level. Start reads a variant
 * number (Type) from the Photon instantiation data, caches the face and hand parts, finds the
 * level borders and center, builds the dialogue list for the current level index and Type, and
 * sets the starting State. LateUpdate runs every frame: it bobs the villain above the level
 * center, tints the shared materials, applies the infection effects, keeps the local player inside
 * the level, and then advances an integer State machine driven by one shared Timer. The states run
 * from the appearance (1–5) to the dialogue (100), and then either to a kill sequence (101–301) or
 * to a leaving sequence (1000) that destroys the network object. PlayAnim switches the visible
 * face and is called at most steps; KillEffect is the public entry that starts a hand strike
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State and Timer together form the sequence. Timer counts up in some states (2, 3, 200) and down
/// in others, so always check the direction before changing a threshold.
/// </summary>
public class VillainAnim : MonoBehaviour
{
    public float bla = 0;
    private PhotonView _PhotonView;

    private Transform _Transform;
    private LevelSettings _LevelSettings;
    /// <summary>
    /// Depth layer of the villain: its z rounded to the nearest multiple of 100 in Start. For
    /// example, z 348 gives 3.48, which rounds to 3, so Zpos is 300.
    /// </summary>
    private int Zpos = 0;

    /// <summary>
    /// Taken from instantiationData[0] and left at 0 when no data is sent. It selects the dialogue,
    /// the starting state and the ending; state 1000 changes Type 1 to 0.
    /// </summary>
    private int Type = 0;

    public Transform VillainPivot;
    public Color StartColor;
    public Color TextColor;
    public Material[] FaceMaterials;
    public Transform _Faces_Transform;
    private Animation _Faces_Animation;
    /// <summary>
    /// Face animation speed for each lowercase face name. Start fills it and PlayAnim reads it.
    /// </summary>
    private Hashtable _Faces_Animation_Speed = new Hashtable();
    /// <summary>
    /// Lowercase name of the face child that PlayAnim last made active. The dialogue code reads it
    /// to pick the hand clip.
    /// </summary>
    public string _Faces_CurrentAnim = string.Empty;
    public float _Faces_Current_Speed = 1;
    /// <summary>
    /// Squash-and-stretch data: ScaleVal is set to 1 by PlayAnim and decays toward 0, and StartTime
    /// is the phase origin of the wobble.
    /// </summary>
    private float _Faces_ScaleValStartTime = 0;
    private float _Faces_ScaleVal = 1;
    private float _Faces_ScaleX = 1;
    private float _Faces_ScaleY = 1;

    public Material[] HandsMaterials;
    public Transform _Hands_Transform;
    private Animation _Hands_Animation;

    public Transform _LeftHand;
    public Renderer _LeftHandRenderer;
    /// <summary>
    /// Rest local position captured in Start. It is the base for the hand bobbing and the point the
    /// hand returns to in state 301.
    /// </summary>
    private Vector3 _LeftHandPos;

    public Transform _RightHand;
    public Renderer _RightHandRenderer;
    private Vector3 _RightHandPos;

    /// <summary>
    /// Set to 1 by KillEffect and decayed at 5 per second in states 200/201, which gives a flash of
    /// about 0.2 s for the RGB split and the shake.
    /// </summary>
    private float Hands_KillEff = 0;
    /// <summary>
    /// World x targets chosen by KillEffect. The Type 0 hands move toward them in state 201.
    /// </summary>
    private float HandLeft_KillPosX;
    private float HandRight_KillPosX;

    public Transform TextPivot;

    /// <summary>
    /// Set to 1 by PlayAnim and decays at 1 per second. It blends the hand bob from slow to ten
    /// times faster and raises its amplitude.
    /// </summary>
    private float _Hands_MoveVal = 0;

    public Renderer _BlackFade;
    private Transform _BlackFadeTransform;

    public AudioSource Audio_Appear;
    public AudioSource Audio_Talk;
    public AudioSource Audio_Kill0;
    public AudioSource Audio_Kill1;
    public AudioSource Audio_Laughing;
    public AudioSource Audio_Enter;
    public AudioSource Audio_GetsInfected;
    public ParticleSystem Particles1;

    public TextMesh WaitingText;

    private float WaitingTimer = 0;

    /// <summary>
    /// Current step of the sequence; see the State blocks in LateUpdate.
    /// </summary>
    private int State = 0;
    private float Timer = 0;
    private int Progress = 0;
    /// <summary>
    /// TextLine indexes Villain_Text and is incremented after each line is shown. The Count-based
    /// checks in state 100 therefore refer to the line that is being displayed.
    /// </summary>
    private int RandomText = 0;
    private int TextLine = 0;
    /// <summary>
    /// The current speech bubble. It is destroyed before the next one is created, when the kill
    /// sequence starts, and when leaving.
    /// </summary>
    private GameObject _ChatMsg;

    private List<MyFunctions.VillainText> Villain_Text = new List<MyFunctions.VillainText>();

    /// <summary>
    /// Type 0 portal planes spawned in Start. Every 0.4 s ten of them are destroyed, so the 100
    /// planes are gone after ten ticks, the last at about 3.6 s.
    /// </summary>
    private float GlitchTimer = 0;
    private List<GameObject> GlitchPlanes = new List<GameObject>();

    /// <summary>
    /// 0 means idle, 1 means pushing the villain down and 2 means returning. It is started when the
    /// local player is hit at the ceiling.
    /// </summary>
    private int PushAwayState = 0;
    private float PushAway = 0;

    /// <summary>
    /// Type 1 only: random hand offsets and the countdown until they are picked again.
    /// </summary>
    private Vector3 RndHandPosPosA = Vector3.zero;
    private Vector3 RndHandPosPosB = Vector3.zero;
    private float RndHandPosTimer = 0;

    /// <summary>
    /// Set in Start, either from the level entities or from a raycast. LevelCenter anchors the
    /// villain position every frame.
    /// </summary>
    private Vector3 LevelCenter = Vector2.zero;
    private Vector3 LevelLeftBorder = Vector3.zero;
    private Vector3 LevelRightBorder = Vector3.zero;


    /// <summary>
    /// Type 1 only: it is true while certain dialogue lines are shown, and it switches the hands to
    /// the kill clip.
    /// </summary>
    private bool HitFinalGlitchBoss = false;

    /// <summary>
    /// These two flags make each loop of the kill clip raise the scale effect at most twice, once
    /// at each threshold.
    /// </summary>
    private bool FinalGlitchScaleEffA = false;
    private bool FinalGlitchScaleEffB = false;

    private float CodesTimer = 0;
    private int CodesState = 0;

    /// <summary>
    /// Last position of the local player while it is alive. The Type 0 hands close in on it in
    /// state 200.
    /// </summary>
    private Vector3 MyPlayerPos = Vector3.zero;

    private bool Infected = false;
    private float InfectedShake = 0;
    private float InfectedShakeTimer = 0;
    /// <summary>
    /// Three random offsets for the shake: [0] moves the body, [1] the left hand and [2] the right
    /// hand. They are refreshed every 0.1 s and zeroed while not infected.
    /// </summary>
    private Vector3[] InfectedShakePos = new Vector3[3];
    public ParticleSystem InfectedParticles;


    /// <summary>
    /// AllowSkipText is fixed in Start. ShowSkipText is set during state 100, read at the top of
    /// the next LateUpdate and then cleared, so the hint shows only while state 100 keeps setting
    /// it.
    /// </summary>
    private bool AllowSkipText = false;
    public Transform SkipText_Transform;
    private bool ShowSkipText = false;

    void Start()
    {
        _PhotonView = GetComponent<PhotonView>(); //speichere die Komponente _PhotonView.
        // Without instantiation data, Type stays 0 and the default sequence runs.
        if (_PhotonView.instantiationData != null && _PhotonView.instantiationData.Length > 0)
        {
            Type = (int)_PhotonView.instantiationData[0];
        }
        // Only the owner marks the room with "VillainStarter". Types 2–5 clear it to null when
        // their dialogue ends.
        if (_PhotonView.isMine)
        {
            ExitGames.Client.Photon.Hashtable _ClientCustomProperties = new ExitGames.Client.Photon.Hashtable();
            _ClientCustomProperties.Add("VillainStarter", true);
            PhotonNetwork.room.SetCustomProperties(_ClientCustomProperties);
        }

        _Transform = transform;
        Zpos = Mathf.RoundToInt(_Transform.position.z / 100) * 100;

        _Faces_Animation = _Faces_Transform.GetComponent<Animation>();

        _Hands_Animation = _Hands_Transform.GetComponent<Animation>();

        _LeftHandPos = _LeftHand.localPosition;
        _RightHandPos = _RightHand.localPosition;

        // Both hands share one material array. The per-frame color changes on HandsMaterials
        // therefore reach both hands, and FaceMaterials reach every face renderer set below.
        _LeftHandRenderer.sharedMaterials = HandsMaterials;
        _RightHandRenderer.sharedMaterials = HandsMaterials;

        // Each face child is one expression and holds nested children. Every nested child that has
        // a Renderer must also be a SkinnedMeshRenderer, or the quality line throws.
        foreach (Transform ChildOut in _Faces_Transform)
        {
            foreach (Transform ChildIn in ChildOut)
            {
                if (ChildIn.GetComponent<Renderer>())
                {
                    ChildIn.GetComponent<Renderer>().sharedMaterials = FaceMaterials;
                    ChildIn.GetComponent<SkinnedMeshRenderer>().quality = SkinQuality.Bone4;
                }
            }
        }

        // The keys are lowercased to match the lowercased name that PlayAnim looks up.
        // Hashtable.Add throws on a duplicate key, so the names must stay distinct.
        _Faces_Animation_Speed.Add("laughing".ToLower(), 4.16F);
        _Faces_Animation_Speed.Add("Disgust".ToLower(), 1F);
        _Faces_Animation_Speed.Add("Neutral".ToLower(), 2F);
        _Faces_Animation_Speed.Add("Smiling".ToLower(), 2F);
        _Faces_Animation_Speed.Add("Crazy".ToLower(), 4F);
        _Faces_Animation_Speed.Add("Angry".ToLower(), 3F);

        // Each of these clip names must exist on the hand Animation component, because the speed
        // is set on the state that the indexer returns.
        _Hands_Animation["anim1"].speed = 2;
        _Hands_Animation["anim2"].speed = 3;
        _Hands_Animation["anim3"].speed = 3;
        _Hands_Animation["kill"].speed = 10;
        _Hands_Animation["Villain_Hands_kill"].speed = 10;
        _Hands_Animation["Villain_hitScreen"].speed = 5;
        _Hands_Animation["wink"].speed = 5;



        // Shows the neutral face and starts the squash and the hand speed-up, then the villain is
        // hidden at zero scale.
        PlayAnim("Neutral");

        // State 3 grows the villain from this zero scale; Types 1, 5 and 6 are set to full size
        // further below.
        VillainPivot.localScale = Vector3.zero;

        _BlackFadeTransform = _BlackFade.transform;
        // The black fade starts fully transparent. Only Type 0 raises its alpha, during state 2.
        _BlackFade.material.color = new Color(0, 0, 0, 0);

        WaitingText.text = string.Empty;

        // Uses the same rounded z as Zpos, so a LevelSettings entry must be registered under that
        // multiple of 100.
        _LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z / 100) * 100];

        bool _IsLevelBorderDataAvailable = false;
        // Only a "left" entity sets the availability flag. The right border is taken from a
        // "right" entity when one is present.
        foreach (MyFunctions.Entity _Entity in _LevelSettings._LevelData._Entities)
        {
            if (_Entity.type == "left")
            {
                LevelLeftBorder = _Entity.pos;
                LevelLeftBorder.z = _LevelSettings.Zpos;
                _IsLevelBorderDataAvailable = true;
            }
            if (_Entity.type == "right")
            {
                LevelRightBorder = _Entity.pos;
                LevelRightBorder.z = _LevelSettings.Zpos;
            }
        }

        if (_IsLevelBorderDataAvailable)
        {
            // The center is the midpoint of the borders. For example, left x -40 and right x 60
            // give center x 10.
            LevelCenter = Vector3.Lerp(LevelLeftBorder, LevelRightBorder, 0.5F);
        }
        else
        {
            // Fallback: cast down from y 100 at the level z, on the Default layer, up to 999
            // units, and place the borders 100 units to each side of the hit. If the ray misses,
            // the center and borders stay at zero.
            RaycastHit _RaycastHit;
            bool hit = Physics.Raycast(Vector3.up * 100 + Vector3.forward * _LevelSettings.Zpos, Vector3.down, out _RaycastHit, 999, LayerMask.GetMask("Default"));
            if (hit)
            {
                LevelCenter = _RaycastHit.point;
                LevelLeftBorder = LevelCenter + Vector3.left * 100;
                LevelRightBorder = LevelCenter + Vector3.right * 100;
            }
        }

        // Registered in the same LevelMaster.LevelObjects list that LateUpdate scans for the
        // FinalGlitch and GlitchWorldInfection objects.
        LevelMaster.LevelObjects.Add(gameObject);

        // Type 0 spawns 100 glitch planes that target this transform. LateUpdate removes them ten
        // at a time.
        if (Type == 0)
        {
            for (int i = 100; i > 0; i--)
            {
                GameObject _GlitchPlane = (GameObject)Instantiate(Resources.Load("VillainPortalGlitchPlane"), _Transform.position, Quaternion.identity);
                _GlitchPlane.GetComponent<GlitchPlane>().Target = _Transform;
                GlitchPlanes.Add(_GlitchPlane);
            }
        }

        // State 1 is only an entry point: the first LateUpdate changes it to 2 and resets Timer.
        State = 1;
        Timer = 0;

        // These static values are raised here. State 3 fades CagedChar.AudioVolume down, and
        // states 201 and 1000 bring VillainOverrideGui back to 0.
        CagedChar.AudioVolume = 1;
        IngameGui.VillainOverrideGui = 1;

        // Called after Type is read, because the level 6 dialogue branches on Type.
        VillainText();

        // Types 1, 5 and 6 skip the intro: they start at full size in state 5 with a 1.2 s pause
        // before the dialogue.
        if (Type == 1 || Type == 5 || Type == 6)
        {
            State = 5;
            Timer = 1.2F;
            VillainPivot.localScale = Vector3.one;
        }


        // Zones up to 5 unlock their achievement as soon as the villain appears; Zone6 is unlocked
        // only at the end of Type 6.
        if (LevelMaster.LevelIndex <= 5)
        {
            SteamManager.UnlockAchievement("Zone" + LevelMaster.LevelIndex.ToString());
        }

        // Skipping is allowed only offline, with "GlitchPixel" in the saved unlocked list, on
        // level index 6.
        if (PhotonNetwork.offlineMode)
        {
            if (ES3.Load("UnlockedChars_V2", new List<string>(), MainNetwork._ES3Settings).Contains("GlitchPixel"))
            {
                if (LevelMaster.LevelIndex == 6) //if msg has accordingly unlocked char
                {
                    AllowSkipText = true;
                }
            }
        }
    }

    /// <summary>
    /// Fills Villain_Text for the current level. Levels 1–5 ignore Type, and level 6 uses Types
    /// 1–6; any other combination leaves the list empty, and then state 100 goes straight to the
    /// ending. An empty Text shows an empty bubble for the usual time, and an empty Anim falls back
    /// to the neutral face in PlayAnim. For several types, the position of a line in the list
    /// triggers events in LateUpdate, so reordering or adding lines changes when those events fire.
    /// </summary>
    private void VillainText()
    {
        if (LevelMaster.LevelIndex == 1)
        {
            Villain_Text.Add(new MyFunctions.VillainText("Oh... Hello! What a delightful surprise.", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("I've taken a liking to this game. It's the perfect place for my work to unfold.", "Laughing"));
            Villain_Text.Add(new MyFunctions.VillainText("And you will be my test subject!", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText("I'm going to create a whole new world!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("So, try again! Or are you just giving up already?", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("But for now... just begone!", "Laughing"));
        }
        if (LevelMaster.LevelIndex == 2)
        {
            Villain_Text.Add(new MyFunctions.VillainText("Welcome back!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("How are you finding the world with my modifications?", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("Poorly coded games feel like a personal invitation. So welcoming.", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText("But this.... This is something else! What a wonderful playground to experiment.", "Laughing"));
            Villain_Text.Add(new MyFunctions.VillainText("I'm enjoying watching you struggle through...", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("Keep playing and I will reward you with vibrant variants of yourself.", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("You can do it, little one. You can do it.", "Laughing"));
        }
        if (LevelMaster.LevelIndex == 3)
        {
            Villain_Text.Add(new MyFunctions.VillainText("I've been hard at work, you see!", "Laughing"));
            Villain_Text.Add(new MyFunctions.VillainText("But did you notice any... Glitches?", "Disgust"));
            Villain_Text.Add(new MyFunctions.VillainText("The code seems to break... it's a fragile world i see!", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("Don't worry! I will fix it all later.", "Laughing"));
            Villain_Text.Add(new MyFunctions.VillainText("Anyway, I can't hang about. I have new levels to create!", string.Empty));
        }
        if (LevelMaster.LevelIndex == 4)
        {
            Villain_Text.Add(new MyFunctions.VillainText("Your tenacity is quite marvelous. Glitches usually frustrate my subjects...", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText("But you're quite the little fighter.", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("I suppose you're enjoying the modifications I've made.", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("I see you've been making good use of my new items too.", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("Tell me, little one. do you enjoy power?", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("Yes... me too. Hahahaa!", "Laughing"));
        }
        if (LevelMaster.LevelIndex == 5)
        {
            Villain_Text.Add(new MyFunctions.VillainText("Oh, this is astounding! We are almost there!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("It's not going to be so easy from now on...", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("But you've surpised me again and again!", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("Please! Show me your capabilities one more time!", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText("Our next encounter will decide it all..", "Laughing"));
            Villain_Text.Add(new MyFunctions.VillainText("I will be waiting...", string.Empty));
        }
        // With 5 lines, the Count-2 and Count-4 checks in state 100 mark indices 3 and 1 as the
        // lines where the hands strike.
        if (LevelMaster.LevelIndex == 6 && Type == 1)
        {
            Villain_Text.Add(new MyFunctions.VillainText("Ah, there you are!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("Just finalizing this last boss for you.", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("This one's gonna be great!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("Almost done.. just some last tweaks!", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText("I've finished, now Fight!!", "Laughing"));
        }
        // The last line (index 2) sends DoStartForm2 to the nearby FinalGlitch_Form1 object.
        if (LevelMaster.LevelIndex == 6 && Type == 2)
        {
            Villain_Text.Add(new MyFunctions.VillainText("Well done! You just beat the game!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("I didn't think you would get this far!", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("Wait... What?!", "Disgust"));
        }
        // The last line sends DoStartFlyAway to the nearby FinalGlitch_Virus object.
        if (LevelMaster.LevelIndex == 6 && Type == 3)
        {
            Villain_Text.Add(new MyFunctions.VillainText("Oh no! That thing looks like a glitch!", "Disgust"));
            Villain_Text.Add(new MyFunctions.VillainText("I really messed up the code this time...", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText("Oh! Where is it going?!", "Disgust"));
        }
        // Index 2 starts the infection and index 3 (the empty line) lowers the shake. The
        // infection sound plays only while index 2 is on screen.
        if (LevelMaster.LevelIndex == 6 && Type == 4)
        {
            Villain_Text.Add(new MyFunctions.VillainText("It’s not a bug. It's a feature :D!", "Laughing"));
            Villain_Text.Add(new MyFunctions.VillainText("I made it like that on purpose, of course! Haha!", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("What's happening?!", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText(string.Empty, string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("Uhh, i feel weird.", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("I gotta go...", string.Empty));
        }
        // With 9 lines, indices 6, 7 and 8 (the last three) each trigger the GlitchWorldInfection
        // object and a camera glitch.
        if (LevelMaster.LevelIndex == 6 && Type == 5)
        {
            Villain_Text.Add(new MyFunctions.VillainText(string.Empty, string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("Ooof!", "Disgust"));
            Villain_Text.Add(new MyFunctions.VillainText("What a ride! I really went berserk there...", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("That Glitch really messed me up.", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText(string.Empty, string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("But you saved me!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("Watch out! It's not over yet!", "Disgust"));
            Villain_Text.Add(new MyFunctions.VillainText("The Glitch seems to spread and infect the game!", "Disgust"));
            Villain_Text.Add(new MyFunctions.VillainText("Get out of here quick!", "Crazy"));
        }
        // With 8 lines, index 6 (Count-2) queues the GlitchPixel character unlock.
        if (LevelMaster.LevelIndex == 6 && Type == 6)
        {
            Villain_Text.Add(new MyFunctions.VillainText(string.Empty, string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("I only made a small mistake in the code...", "Angry"));
            Villain_Text.Add(new MyFunctions.VillainText("This Glitch swallowed up the whole game!", "Crazy"));
            Villain_Text.Add(new MyFunctions.VillainText("Everything vanished...", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("But dont you worry, i have a Backup of the game!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("There is only one thing i can do now...", string.Empty));
            Villain_Text.Add(new MyFunctions.VillainText("I'll make the game even harder!", "Smiling"));
            Villain_Text.Add(new MyFunctions.VillainText("Haha, until next time! :D", "Smiling"));
        }
    }

    /// <summary>
    /// Runs every frame after Update. The State blocks below are separate if statements in
    /// ascending order, so a state set in one block can run its next block in the same frame; for
    /// example, 1 becomes 2 and then adds the first delta, and 300 becomes 301 at once.
    /// </summary>
    void LateUpdate()
    {
        // Reads the flag set by state 100 in the previous frame, then clears it so that it must be
        // set again.
        if (ShowSkipText)
        {
            SkipText_Transform.localScale = Vector3.one * 0.96F;
            // PingPong(Time.time, 1) forms a 0..1 triangle with a 2 s period, and SmoothStep eases
            // it. After subtracting 0.5 and multiplying by 2, the hint bobs ±1 unit around 34
            // below the villain.
            SkipText_Transform.position = _Transform.position + (Vector3.up * -34) - Vector3.up * 2 * (-.5F + Mathf.SmoothStep(0f, 1f, Mathf.PingPong(Time.time, 1)));
        }
        else
        {
            SkipText_Transform.localScale = Vector3.zero;
        }
        ShowSkipText = false;

        // The position is rebuilt from LevelCenter every frame: 20 up with a ±1 bob. The shake and
        // push-away offsets added later therefore never pile up over frames.
        _Transform.position = LevelCenter + (Vector3.up * 20) + Vector3.up * 2 * (-.5F + Mathf.SmoothStep(0f, 1f, Mathf.PingPong(Time.time, 1)));
        if (Type == 6)
        {
            // Type 6 uses a fixed height of 10027.8 at the level z instead of LevelCenter.
            _Transform.position = (Vector3.up * 10027.8F) + (Vector3.up * 2) * (-.5F + Mathf.SmoothStep(0F, 1F, Mathf.PingPong(Time.time, 1F))) + (Vector3.forward * _LevelSettings.Zpos);
        }

        // Falls back to 0 within one second after each PlayAnim.
        _Hands_MoveVal = Mathf.Clamp01(_Hands_MoveVal - 1 * Time.deltaTime);

        // These static flags are set again every frame while the villain exists.
        if (LevelMaster.LevelIndex < 6)
        {
            MainNetwork.IsVillainScene = true;
        }

        if (LevelMaster.LevelIndex == 6 && Type == 6)
        {
            MainNetwork.IsEndingScene = true;
        }

        // The idle hand motion runs only before the kill states. With _Hands_MoveVal at 0, each
        // hand bobs over 2 units at the slow rate; at 1 it bobs over 5 units, ten times faster.
        // The 0.22 and 0.66 phase offsets keep the two hands out of step.
        if (State < 200)
        {
            if (Type== 0 || Type >= 2)
            {
                _LeftHand.localPosition = _LeftHandPos + (InfectedShakePos[1] * 3 * 0.75F * InfectedShake) + Vector3.up * (2 + 3 * _Hands_MoveVal) * (-.5F + Mathf.SmoothStep(0f, 1f, Mathf.Lerp(Mathf.PingPong(Time.time + 0.22F, 1), Mathf.PingPong(Time.time * 10 + 0.22F, 1), _Hands_MoveVal)));
                _RightHand.localPosition = _RightHandPos + (InfectedShakePos[2] * 3 * 0.75F * InfectedShake) + Vector3.up * (2 + 3 * _Hands_MoveVal) * (-.5F + Mathf.SmoothStep(0f, 1f, Mathf.Lerp(Mathf.PingPong(Time.time + 0.66F, 1), Mathf.PingPong(Time.time * 10 + 0.66F, 1), _Hands_MoveVal)));
            }

            // Type 1 holds the FinalGlitch_Form1 object between its hands instead of doing the
            // plain bob.
            if (Type == 1)
            {
                bool _FinalGlitchEffect = false;
                Vector3 _LeftHandPosOffset = Vector3.zero;
                Vector3 _RightHandPosOffset = Vector3.zero;

                // Before a strike, fast anim1 runs with fixed rotations. During a strike, the kill
                // clip plays and each hand is pulled 7 units inward.
                if (!HitFinalGlitchBoss)
                {
                    _Hands_Animation["anim1"].speed = 7;
                    _Hands_Animation.CrossFade("anim1", 0.3F);

                    _LeftHand.localEulerAngles = new Vector3(7, 150, -34);
                    _RightHand.localEulerAngles = new Vector3(22, 224, 56);
                }
                else
                {
                    _Hands_Animation["kill"].speed = 10;
                    _Hands_Animation.CrossFade("kill", 0.3F);

                    _LeftHandPosOffset = Vector3.right * 7;
                    _RightHandPosOffset = Vector3.left * 7;

                    _LeftHand.localEulerAngles = new Vector3(0,180,0);
                    _RightHand.localEulerAngles = new Vector3(0, -180, 0);

                    // Repeat wraps the normalizedTime of the looping clip into 0..1. The flags
                    // reset early in each loop, and crossing 0.155 and then 0.46 each raise
                    // _FinalGlitchEffect once.
                    if (Mathf.Repeat(_Hands_Animation["kill"].normalizedTime, 1) < 0.155F)
                    {
                        FinalGlitchScaleEffA = false;
                        FinalGlitchScaleEffB = false;
                    }
                    if (Mathf.Repeat(_Hands_Animation["kill"].normalizedTime, 1) >= 0.155F && !FinalGlitchScaleEffA)
                    {
                        FinalGlitchScaleEffA = true;
                        _FinalGlitchEffect = true;
                    }
                    if (Mathf.Repeat(_Hands_Animation["kill"].normalizedTime, 1) >= 0.46F && !FinalGlitchScaleEffB)
                    {
                        FinalGlitchScaleEffB = true;
                        _FinalGlitchEffect = true;
                    }
                }

                // Every 0.3–1.5 s the hands get new random offsets within radius 2.
                // insideUnitCircle is a Vector2, so the z of the offset is 0.
                RndHandPosTimer -= Time.deltaTime;
                if (RndHandPosTimer <= 0)
                {
                    RndHandPosTimer = Random.Range(0.3F, 1.5F);

                    RndHandPosPosA = Random.insideUnitCircle * 2;
                    RndHandPosPosB = Random.insideUnitCircle * 2;
                }

                // The targets are 10 units outward and 9 down from rest, plus the random offset
                // and the bob. Lerp at 4·deltaTime eases the hands toward the target instead of
                // snapping them.
                _LeftHand.localPosition = Vector3.Lerp(_LeftHand.localPosition, _LeftHandPos + _LeftHandPosOffset + RndHandPosPosA + (Vector3.right * 10) - Vector3.up * 9 +  Vector3.up * (2 + 2* _Hands_MoveVal) * (-.5F + Mathf.SmoothStep(0f, 1f, Mathf.Lerp(Mathf.PingPong(Time.time + 0.22F, 1), Mathf.PingPong(Time.time * 10 + 0.22F, 1), _Hands_MoveVal))), 4 * Time.deltaTime);
                _RightHand.localPosition = Vector3.Lerp(_RightHand.localPosition, _RightHandPos + _RightHandPosOffset + RndHandPosPosB + (Vector3.left * 10) - Vector3.up * 9 + Vector3.up*(2 + 2* _Hands_MoveVal) * (-.5F + Mathf.SmoothStep(0f, 1f, Mathf.Lerp(Mathf.PingPong(Time.time + 0.66F, 1), Mathf.PingPong(Time.time * 10 + 0.66F, 1), _Hands_MoveVal))), 4 * Time.deltaTime);

                // Only the first FinalGlitch_Form1 within 5 units of depth is moved: to the
                // midpoint of the hands at Zpos, 4 units lower. DoScale is sent to all clients on
                // the frames when a threshold was crossed.
                foreach (GameObject _GameObject in LevelMaster.LevelObjects)
                {
                    if (_GameObject != null && _GameObject.name.Contains("FinalGlitch_Form1"))
                    {
                        if (Mathf.Abs(_GameObject.transform.position.z - _Transform.position.z) < 5)
                        {
                                _GameObject.transform.position = Vector3.Lerp(_LeftHand.position, _RightHand.position, 0.5F);
                                _GameObject.transform.position = new Vector3(_GameObject.transform.position.x, _GameObject.transform.position.y, Zpos) - Vector3.up * 4;
                            if (_FinalGlitchEffect)
                            {
                                _GameObject.GetComponent<PhotonView>().RPC("DoScale", PhotonTargets.All);
                            }
                            break;
                        }
                    }
                }
            }
        }

        // The base color is StartColor blended 20% toward a hue that cycles once every 5 s (0.2
        // per second). The other face and hand materials are darker copies: 60% for the body and
        // 35% for the outlines.
        FaceMaterials[0].color = Color.Lerp(StartColor, Color.HSVToRGB(Mathf.Repeat(Time.time * 0.2F, 1), 1, 1), 0.2F);
        FaceMaterials[1].color = FaceMaterials[0].color * 0.6F;
        FaceMaterials[2].SetColor("_ASEOutlineColor", FaceMaterials[0].color * 0.35F);
        FaceMaterials[3].SetColor("_ASEOutlineColor", FaceMaterials[0].color * 0.35F);

        HandsMaterials[0].color = FaceMaterials[0].color;
        HandsMaterials[1].SetColor("_ASEOutlineColor", FaceMaterials[0].color * 0.35F);

        Particles1.startColor = FaceMaterials[0].color;

        // Applies the speed that PlayAnim chose to the face's "anim" state every frame.
        _Faces_Animation["anim"].speed = _Faces_Current_Speed;

        // ScaleVal decays at 0.8 per second, so the wobble lasts 1.25 s. Y swings between 0.9 and
        // 1.4 and X between 1 and 1.5, half a cycle apart at 5 Hz, each blended toward 1 by
        // ScaleVal. For example, ScaleVal 0.5 with Y at 1.4 gives 1.2.
        _Faces_ScaleVal = Mathf.Clamp01(_Faces_ScaleVal - 0.8F * Time.deltaTime);
        _Faces_ScaleY = Mathf.Lerp(1, 0.9F + Mathf.SmoothStep(0f, 1f, Mathf.PingPong((Time.time - _Faces_ScaleValStartTime) * 10, 1)) * 0.5F, _Faces_ScaleVal);
        _Faces_ScaleX = Mathf.Lerp(1, 1 + Mathf.SmoothStep(0f, 1f, Mathf.PingPong((Time.time - _Faces_ScaleValStartTime) * 10 + 0.5F, 1)) * 0.5F, _Faces_ScaleVal);
        _Faces_Transform.localScale = new Vector3(_Faces_ScaleX, _Faces_ScaleY, 1);

        // The fade quad is scaled to 3000 and kept 2 units in front of the level depth, so it
        // covers the view behind the villain.
        _BlackFadeTransform.localScale = Vector3.one * 3000;
        _BlackFadeTransform.position = (Vector3.forward * Zpos) - Vector3.forward * 2;

        // Infection overrides the colors set above with a white pulse (period 2/3 s) and a glitch
        // strength of 0.5 to 1. The else branch resets all of these every frame.
        if (Infected)
        {
            FaceMaterials[0].color = Color.Lerp(Color.Lerp(StartColor, Color.HSVToRGB(Mathf.Repeat(Time.time * 0.2F, 1), 1, 1), 0.2F), Color.white, Mathf.PingPong(Time.time * 3,1));
            HandsMaterials[0].color = FaceMaterials[0].color;
            FaceMaterials[0].SetFloat("_Glitch", 0.5F + Mathf.PingPong(Time.time * 1, 1) * 0.5F);
            FaceMaterials[1].SetFloat("_Glitch", 0.5F + Mathf.PingPong(Time.time * 1, 1) * 0.5F);
            HandsMaterials[0].SetFloat("_Glitch", 0.5F + Mathf.PingPong(Time.time * 1, 1) * 0.5F);
            FaceMaterials[0].SetFloat("_GlitchColor", -2.84F);
            HandsMaterials[0].SetFloat("_GlitchColor", -2.84F);

            // The offsets are refreshed every 0.1 s. The body moves by up to 2.25 × InfectedShake,
            // so a shake of 0.3 gives at most 0.675 units.
            InfectedShakeTimer -= Time.deltaTime;
            if (InfectedShakeTimer <= 0)
            {
                InfectedShakeTimer = 0.1F;
                InfectedShakePos[0] = Random.insideUnitCircle;
                InfectedShakePos[1] = Random.insideUnitCircle;
                InfectedShakePos[2] = Random.insideUnitCircle;
            }

            _Transform.position = _Transform.position + (InfectedShakePos[0] * 3 * 0.75F * InfectedShake);

            // The particles are restarted only while the villain is not leaving (State below
            // 1000).
            if (!InfectedParticles.isPlaying && State < 1000)
                InfectedParticles.Play();

          
            if (Type == 4)
            {
                if (TextLine <= 3)
                {
                    if (!Audio_GetsInfected.isPlaying)
                    {
                        Audio_GetsInfected.volume = 0.5F;
                        Audio_GetsInfected.Play();
                    }
                }
                else
                {
                    if (Audio_GetsInfected.isPlaying)
                    {
                        Audio_GetsInfected.volume -= Time.deltaTime;
                        if (Audio_GetsInfected.volume <= 0)
                        {
                            Audio_GetsInfected.Stop();
                        }
                    }
                }
            }
        }
        else
        {
            // Not infected: the shader glitch is zeroed, the shake is removed and the infection
            // particles and sound are stopped, every frame.
            FaceMaterials[0].SetFloat("_Glitch", 0);
            FaceMaterials[1].SetFloat("_Glitch", 0);
            HandsMaterials[0].SetFloat("_Glitch", 0);
            FaceMaterials[0].SetFloat("_GlitchColor", 0);
            HandsMaterials[0].SetFloat("_GlitchColor", 0);
            InfectedShakePos[0] = Vector3.zero;
            InfectedShakePos[1] = Vector3.zero;
            InfectedShakePos[2] = Vector3.zero;
            if (InfectedParticles.isPlaying)
                InfectedParticles.Stop();

            if (Audio_GetsInfected.isPlaying)
                Audio_GetsInfected.Stop();
        }

        // On levels below 6, each locally owned player is clamped between the border x values.
        // Once the villain is at least half size, a player reaching 8 units above the left border
        // y is pushed back down and damaged.
        if (LevelMaster.LevelIndex < 6)
        {
            foreach (MyFunctions.PlayerComponents _Player in MainNetwork.PlayersComponents)
            {
                if (_Player._PhotonView.isMine)
                {
                    if (_Player._Transform.position.x >= LevelRightBorder.x)
                    {
                        _Player._Transform.position = new Vector3(LevelRightBorder.x, _Player._Transform.position.y, _Player._Transform.position.z);
                    }
                    if (_Player._Transform.position.x <= LevelLeftBorder.x)
                    {
                        _Player._Transform.position = new Vector3(LevelLeftBorder.x, _Player._Transform.position.y, _Player._Transform.position.z);
                    }

                    if (VillainPivot.localScale.x >= 0.5F)
                    {
                        if (_Player._Transform.position.y >= LevelLeftBorder.y + 8)
                        {
                            _Player._Transform.position = new Vector3(_Player._Transform.position.x, LevelLeftBorder.y + 8, _Player._Transform.position.z);

                            // Damage is applied only when Hit is at most 0. Setting Hit to 3 keeps
                            // this branch from repeating while Hit stays above 0. The same hit
                            // also starts the push-away of the villain.
                            if (_Player._Player.Hit <= 0)
                            {
                                _Player._Player.Hit = 3;
                                _Player._Player.TakeDmg();

                                _Player._Player.Audio_Hit.pitch = Random.Range(0.8F, 1.2F);
                                _Player._Player.Audio_Hit.Play();
                                _Player._Player.Audio_HitB.pitch = Random.Range(1F, 1.2F);
                                _Player._Player.Audio_HitB.PlayDelayed(0.2F);

                                PushAwayState = 1;
                                PushAway = 0;
                            }
                        }
                    }
                }
            }
        }


        // Type 1 keeps each locally owned player at most 15 units right of the left border.
        // Touching that limit sends InitJump with a vector of 50 left and 40 down to all clients.
        if (Type == 1)
        {
            foreach (MyFunctions.PlayerComponents _Player in MainNetwork.PlayersComponents)
            {
                if (_Player._PhotonView.isMine)
                {
                    if (_Player._Transform.position.x >= LevelLeftBorder.x + 15)
                    {
                        _Player._Transform.position = new Vector3(LevelLeftBorder.x + 15, _Player._Transform.position.y, _Player._Transform.position.z);
                        _Player._PhotonView.RPC("InitJump", PhotonTargets.All, Vector3.left * 50 + Vector3.down * 40);
                    }
                }
            }
        }

        // The offset is 5 × PushAway downward on top of the rebuilt position. It rises at 14 per
        // second (about 0.07 s to full) and then falls back at 2 per second (0.5 s).
        if (PushAwayState == 1)
        {
            PushAway += 14 * Time.deltaTime;

            _Transform.position = Vector3.Lerp(_Transform.position, _Transform.position + Vector3.down * 5, PushAway);

            if (PushAway >= 1)
            {
                PushAwayState = 2;
                PushAway = 1;
            }
        }

        if (PushAwayState == 2)
        {
            PushAway -= 2 * Time.deltaTime;

            _Transform.position = Vector3.Lerp(_Transform.position, _Transform.position + Vector3.down * 5, PushAway);

            if (PushAway <= 0)
            {
                PushAwayState = 0;
            }
        }



        // GlitchTimer starts at 0, so the first frame already destroys ten planes.
        GlitchTimer -= Time.deltaTime;
        if (GlitchTimer <= 0)
        {
            GlitchTimer = 0.4F;


            for (int i = 10; i > 0 && GlitchPlanes.Count > 0; i--)
            {
                Destroy(GlitchPlanes[0]);
                GlitchPlanes.RemoveAt(0);
            }
        }





        if (State == 1)
        {
            State = 2;
            Timer = 0;
        }

        // Type 0 waits 10 s while the black fade rises to alpha 0.5 and the GUI fade to 1. Types 2
        // and 3 leave at once, and Types 4 or 5 leave after 3 s.
        if (State == 2)
        {
            Timer += Time.deltaTime;

            if (Type == 0)
            {
                IngameGui.VillainBlackFadeAlpha = Mathf.Clamp01(Timer / 10);
                _BlackFade.material.color = new Color(0, 0, 0, Mathf.Lerp(0, 0.5F, Mathf.Clamp01(Timer / 10)));
            }

            if (Timer >= 10 || Type == 2 || Type == 3 || ((Type == 4 || Type == 5) && Timer >= 3))
            {
                // The appearance: a laugh, the Villain music track, the sounds and the particles.
                // Type 0 also spawns two planes that are not added to GlitchPlanes.
                State = 3;
                Timer = 0;
                PlayAnim("laughing");
                _Hands_Animation.Play("anim2");

                Music.TrackOverride = "Villain";

                Audio_Appear.Play();
                Particles1.Play();

                Audio_Laughing.pitch = 1;
                Audio_Laughing.PlayDelayed(0.5F);

                if (Type == 0)
                {
                    for (int i = 2; i > 0; i--)
                    {
                        GameObject _GlitchPlane = (GameObject)Instantiate(Resources.Load("VillainGlitchPlane1"), _Transform.position, Quaternion.identity);
                        _GlitchPlane.GetComponent<GlitchPlane>().Target = _Transform;
                    }
                }
            }
        }

        if (State == 3)
        {
            // Timer rises at 0.5 per second. The scale reaches full size at Timer 1 (2 s), because
            // Lerp clamps t, and it holds there until Timer 2 (4 s), while the caged audio fades
            // from 1 to 0.
            Timer += 0.5F * Time.deltaTime;

            VillainPivot.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Timer);

            if (Type == 0)
            {
                // The RGB split amount follows Timer up to 1.5, and its visibility stays within
                // 1..1.5.
                Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Timer, 0, 1.5f);
                Cam._MyRgbSplit.visibility = Mathf.Clamp(Timer, 1, 1.5f);
            }
            CagedChar.AudioVolume = Mathf.Clamp01(1 - Timer / 2);

            if (Timer >= 2)
            {
                State = 4;
                Timer = 2;
                CagedChar.AudioVolume = 0;
            }
        }

        if (State == 4)
        {
            // Timer falls from 2 to 0 at 2 per second, which takes 1 s and eases the RGB split
            // back, and then 1.2 s of pause follows in state 5.
            _Hands_Animation.CrossFade("anim1", 0.3F);

            Timer -= 2 * Time.deltaTime;

            if (Type == 0)
            {
                Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Timer, 0, 1.5f);
                Cam._MyRgbSplit.visibility = Mathf.Clamp(Timer, 1, 1.5f);
            }
            if (Timer <= 0)
            {
                State = 5;
                Timer = 1.2F;
            }
        }

        if (State == 5)
        {
            Timer -= 1 * Time.deltaTime;

            if (Timer <= 0)
            {
                // State 100 starts with Timer 0, so the first line appears on the next frame.
                TextLine = 0;

                State = 100;
                Timer = 0;
            }
        }

        if (State == 100)
        {
            // Skipping sets Timer to 0, which shows the next line at once. It needs offline mode,
            // a closed menu and Type 1 or higher.
            if (AllowSkipText)
            {
                if (PhotonNetwork.offlineMode)
                {
                    if (!MainMenu.Open && Type >= 1)
                    {
                        if (Input.GetKeyDown(KeyCode.Return) || MyInputManager.Input_ConfirmDown[0])
                        {
                            Timer = 0;
                        }
                    }
                }

                ShowSkipText = true;
            }


            Timer -= 1 * Time.deltaTime;

            if (Timer <= 0 && TextLine < Villain_Text.Count)
            {
                // Each line stays for 5 s, except the last line of Type 1, which uses 2 s.
                Timer = 5;

                if (_ChatMsg != null)
                {
                    Destroy(_ChatMsg);
                }

                _ChatMsg = (GameObject)Instantiate(Resources.Load("ChatMsg"), TextPivot.position, Quaternion.identity);
                _ChatMsg.GetComponent<TextMesh>().text = Villain_Text[TextLine].Text;
                _ChatMsg.GetComponent<TextMesh>().color = TextColor;
                _ChatMsg.GetComponent<TextMesh>().fontSize = 50;
                _ChatMsg.GetComponent<ChatMsg>().MaxLineLength = 35;
                _ChatMsg.GetComponent<ChatMsg>().DontDestroy = true;
                _ChatMsg.GetComponent<TextOutline>().PassesCount = 16;
                _ChatMsg.GetComponent<TextOutline>().Size = 0.5F;
                _ChatMsg.GetComponent<ChatMsg>().VillainText = true;
                

                PlayAnim(Villain_Text[TextLine].Anim);

                // Neutral and smiling faces keep the calm anim1. Other faces pick anim2, anim3 or
                // anim4, because the integer Random.Range excludes its upper bound.
                if (_Faces_CurrentAnim == "neutral" || _Faces_CurrentAnim == "smiling")
                {
                    _Hands_Animation.CrossFade("anim1", 0.3F);
                }
                else
                {
                    _Hands_Animation.CrossFade("anim" + Random.Range(2, 5), 0.3F);
                }


                
                
                Audio_Talk.pitch = Random.Range(0.8F, 1.2F);
                Audio_Talk.Play();


                if (Type == 1 && TextLine == Villain_Text.Count - 1)
                {
                    Audio_Talk.pitch = 0.6F;
                    Timer = 2;
                }



                // HitFinalGlitchBoss is recomputed for every line. It is true only while index
                // Count-2 or Count-4 is shown, which is 3 or 1 with five lines.
                if (Type == 1)
                {
                    if (TextLine == Villain_Text.Count - 1 - 1 || TextLine == Villain_Text.Count - 1 - 3)
                    {
                        HitFinalGlitchBoss = true;
                    }
                    else
                    {
                        HitFinalGlitchBoss = false;
                    }
                }

               

                // AllBuffered also delivers the RPC to players who join later. Only the first
                // matching object within 5 units of depth receives it.
                if (Type == 2 && TextLine == Villain_Text.Count - 1)
                {
                    foreach (GameObject _GameObject in LevelMaster.LevelObjects)
                    {
                        if (_GameObject != null && _GameObject.name.Contains("FinalGlitch_Form1"))
                        {
                            if (Mathf.Abs(_GameObject.transform.position.z - _Transform.position.z) < 5)
                            {
                                _GameObject.GetComponent<PhotonView>().RPC("DoStartForm2", PhotonTargets.AllBuffered);
                                break;
                            }
                        }
                    }

                }

                if (Type == 3 && TextLine == Villain_Text.Count - 1)
                {
                    foreach (GameObject _GameObject in LevelMaster.LevelObjects)
                    {
                        if (_GameObject != null && _GameObject.name.Contains("FinalGlitch_Virus"))
                        {
                            if (Mathf.Abs(_GameObject.transform.position.z - _Transform.position.z) < 5)
                            {
                                _GameObject.GetComponent<PhotonView>().RPC("DoStartFlyAway", PhotonTargets.AllBuffered);
                                break;
                            }
                        }
                    }

                }

                if(Type == 4 && TextLine == 2)
                {
                    Instantiate(Resources.Load("VillainGetsInfectedParticles"), LevelCenter + (Vector3.up * 20), Quaternion.identity);
                    Infected = true;
                    Cam.CameraGlitchTimer = 6;
                    InfectedShake = 1F;
                }
                if (Type == 4 && TextLine == 3)
                {
                    InfectedShake = 0.3F;
                }

                // Each of the last three lines of Type 5 sends a 1 s camera glitch and
                // DoStartType0 to the nearby GlitchWorldInfection object.
                if (Type == 5)
                {
                    if (TextLine == Villain_Text.Count - 1 || TextLine == Villain_Text.Count - 1 - 1 || TextLine == Villain_Text.Count - 1 - 2)
                    {
                        Cam.CameraGlitchTimer = 1;

                        foreach (GameObject _GameObject in LevelMaster.LevelObjects)
                        {
                            if (_GameObject != null && _GameObject.name.Contains("GlitchWorldInfection"))
                            {
                                if (Mathf.Abs(_GameObject.transform.position.z - _Transform.position.z) < 5)
                                {
                                    _GameObject.GetComponent<PhotonView>().RPC("DoStartType0", PhotonTargets.AllBuffered);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Queues the GlitchPixel unlock as a two-element object array, the same shape used
                // for the random character unlock below.
                if (Type == 6 && TextLine == Villain_Text.Count - 2)
                {
                    List<object> NewUnlockData = new List<object>();
                    NewUnlockData.Add("UnlockChar");
                    NewUnlockData.Add("GlitchPixel");
                    UnlockManager.NewUnlocks.Add(NewUnlockData.ToArray());
                }

                TextLine++;
            }

            // Runs once the last line's time has run out; with an empty list, this happens right
            // after state 5. Each Type chooses its ending here.
            if (Timer <= 0 && TextLine >= Villain_Text.Count)
            {
               

                // Types 0 and 6 wink and smile for 3 s in state 101 before the kill sequence.
                if (Type == 0 || Type == 6)
                {
                    State = 101;
                    Timer = 3;

                    

                    _Hands_Animation.CrossFade("wink", 0.3F);
                    PlayAnim("smiling");
                    if (_ChatMsg != null)
                    {
                        Destroy(_ChatMsg);
                    }

                    print(ES3.Load<int>("UnlockedMaxWorld", 1, MainNetwork._ES3Settings));
                    print(LevelMaster.LevelIndex);
                    // Progress advances only when the saved maximum world equals this level and
                    // the level is below 6. For example, a saved 2 on level 2 becomes 3, and the
                    // unlock message, the PlayerPrefs value and a character unlock follow;
                    // replaying level 1 with a saved 3 changes nothing.
                    int UnlockedMaxWorld = ES3.Load<int>("UnlockedMaxWorld", 1, MainNetwork._ES3Settings);
                    if (UnlockedMaxWorld == LevelMaster.LevelIndex && LevelMaster.LevelIndex < 6)
                    {
                        ES3.Save<int>("UnlockedMaxWorld", LevelMaster.LevelIndex + 1, MainNetwork._ES3Settings);
                        ZoneUnlockMsg.UnlockedZone = LevelMaster.LevelIndex + 1;
                        MainNetwork._ZoneUnlockMsg.SetActive(true);
                        PlayerPrefs.SetInt("RecentlyUnlockedZone", LevelMaster.LevelIndex + 1);

                        print("character unlock");
                        List<string> _CurrentUnlockedChars = ES3.Load("UnlockedChars_V2", new List<string>() { }, MainNetwork._ES3Settings);
                        List<string> _PossibleUnlocks = new List<string>();
                        _PossibleUnlocks.Add("Baby");
                        _PossibleUnlocks.Add("Croc");
                        _PossibleUnlocks.Add("Squib");
                        _PossibleUnlocks.Add("Dully");
                        _PossibleUnlocks.Add("Spider");

                        // i-- after RemoveAt keeps the element that shifted into the freed index
                        // from being skipped. For example, if "Baby" is removed at index 0, i
                        // returns to 0 and "Croc" is checked next.
                        for (int i = 0; i < _PossibleUnlocks.Count; i++)
                        {
                            if (_CurrentUnlockedChars.Contains(_PossibleUnlocks[i]))
                            {
                                _PossibleUnlocks.RemoveAt(i);
                                i--;
                            }
                        }

                        // When all five characters are already unlocked, nothing is queued and
                        // JustUnlocked is left unchanged.
                        if (_PossibleUnlocks.Count > 0)
                        {
                            string _SelectedRandom = _PossibleUnlocks[Random.Range(0, _PossibleUnlocks.Count)];
                            List<object> NewUnlockData = new List<object>();
                            NewUnlockData.Add("UnlockChar");
                            NewUnlockData.Add(_SelectedRandom);
                            UnlockManager.NewUnlocks.Add(NewUnlockData.ToArray());

                            

                            CagedChar.JustUnlocked = _SelectedRandom;
                        }



                    }

                    // Reloaded because the save above may have changed it. The win streak counts
                    // only once, on the master client with player ID 1, at the end of Type 6 on
                    // level 6 or higher with world 6 unlocked.
                    UnlockedMaxWorld = ES3.Load<int>("UnlockedMaxWorld", 1, MainNetwork._ES3Settings);
                    if (PhotonNetwork.isMasterClient && LevelMaster.LevelIndex >= 6 && Type == 6 && PhotonNetwork.player.ID == 1 && UnlockedMaxWorld == 6)
                    {
                        print("add Winstreak");
                        ES3.Save<bool>("WinStreak_CurrentlyInGame", false, MainNetwork._ES3Settings);
                        ES3.Save<int>("WinStreak", ES3.Load<int>("WinStreak", 0, MainNetwork._ES3Settings) + 1, MainNetwork._ES3Settings);
                    }


                    
                    if (LevelMaster.LevelIndex == 6 && Type == 6)
                    {
                        SteamManager.UnlockAchievement("Zone6");

                        // These checks read LevelMaster.WinStreak, not the saved value that was
                        // just incremented.
                        if(LevelMaster.WinStreak == 1)
                        {
                            SteamManager.UnlockAchievement("WS1");
                        }

                        if (LevelMaster.WinStreak == 5)
                        {
                            SteamManager.UnlockAchievement("WS5");
                        }
                    }


                    

                }
                // Type 1 leaves through state 1000 and starts the fight on the nearby
                // FinalGlitch_Form1 object.
                if (Type == 1)
                {
                    State = 1000;
                    Timer = 1;

                    foreach (GameObject _GameObject in LevelMaster.LevelObjects)
                    {
                        if (_GameObject!=null && _GameObject.name.Contains("FinalGlitch_Form1"))
                        {
                            if (Mathf.Abs(_GameObject.transform.position.z - _Transform.position.z) < 5)
                            {
                                _GameObject.GetComponent<PhotonView>().RPC("DoStartFight", PhotonTargets.AllBuffered);
                                break;
                            }
                        }
                    }

                }
                // Types 2–5 clear the room flag that Start set, stop the particles and leave
                // through state 1000.
                if (Type == 2 || Type == 3 || Type == 4 || Type == 5)
                {
                    State = 1000;
                    Timer = 1;

                    ExitGames.Client.Photon.Hashtable _ClientCustomProperties = new ExitGames.Client.Photon.Hashtable();
                    _ClientCustomProperties.Add("VillainStarter", null);
                    PhotonNetwork.room.SetCustomProperties(_ClientCustomProperties);

                    InfectedParticles.Stop();
                    Particles1.Stop();
                }
                

            }
        }


        if (State == 101)
        {
            // After the 3 s wink, the villain laughs and the kill sequence starts in state 200.
            Timer -= 1 * Time.deltaTime;

            if (Timer <= 0)
            {
                State = 200;
                Timer = 0;

                PlayAnim("laughing");

                Audio_Laughing.pitch = 1;
                Audio_Laughing.Play();
            }
        }

        if (State == 200)
        {
            // Timer counts up here. At 1.2 s, every locally owned player whose Health room
            // property is above 0 is set to 0 in one property update, and state 201 begins with
            // Timer at 4.
            Timer += 1 * Time.deltaTime;

            if (Timer >= 1.2F)
            {
                State = 201;
                Timer = 4;

                ExitGames.Client.Photon.Hashtable _ClientCustomProperties = new ExitGames.Client.Photon.Hashtable();
                foreach (MyFunctions.PlayerComponents _Player in MainNetwork.PlayersComponents)
                {
                    if (_Player._PhotonView.isMine)
                    {
                        if ((int)PhotonNetwork.room.CustomProperties[(_Player._PhotonView.viewID.ToString() + "Health")] > 0)
                        {
                            _ClientCustomProperties.Add(_Player._PhotonView.viewID.ToString() + "Health", 0);
                        }
                        
                    }
                }

                PhotonNetwork.room.SetCustomProperties(_ClientCustomProperties);
            }

            // Keeps the last living position, so the hands close in on where the player was.
            if (MainNetwork.MyPlayerScript._PlayerStats.Health > 0)
            {
                MyPlayerPos = MainNetwork.MyPlayer.position;
            }

            // From 0.5 s on, the local player's Health property is set to 0 again on every frame
            // where it still reads above 0.
            if (Timer >= 0.5F)
            {
                if ((int)PhotonNetwork.room.CustomProperties[(MainNetwork.MyPlayerScript.GetComponent<PhotonView>().viewID.ToString() + "Health")] > 0)
                {
                    ExitGames.Client.Photon.Hashtable _ClientCustomProperties = new ExitGames.Client.Photon.Hashtable();
                    _ClientCustomProperties.Add(MainNetwork.MyPlayerScript.GetComponent<PhotonView>().viewID.ToString() + "Health", 0);
                    PhotonNetwork.room.SetCustomProperties(_ClientCustomProperties);
                }
            }

            // Type 0 hands close in to 2 units on each side of the player, at the center height
            // and depth, with the local z restored to rest and three times the scale. The RGB
            // split flashes with each KillEffect.
            if (Type == 0)
            {
                _Hands_Animation.CrossFade("Villain_Hands_kill", 0.6F);

                Hands_KillEff = Mathf.Clamp01(Hands_KillEff - 5 * Time.deltaTime);
                Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Hands_KillEff * 3, 0, 2);
                Cam._MyRgbSplit.visibility = Mathf.Clamp(Hands_KillEff * 2, 1, 1.5f);

                _LeftHand.position = new Vector3(Mathf.Lerp(_LeftHand.position.x, MyPlayerPos.x - 2, 2 * Time.deltaTime), LevelCenter.y, LevelCenter.z);
                _LeftHand.localPosition = new Vector3(_LeftHand.localPosition.x, _LeftHand.localPosition.y, _LeftHandPos.z);
                _LeftHand.localScale = Vector3.one * 3;

                _RightHand.position = new Vector3(Mathf.Lerp(_RightHand.position.x, MyPlayerPos.x + 2, 2 * Time.deltaTime), LevelCenter.y, LevelCenter.z);
                _RightHand.localPosition = new Vector3(_RightHand.localPosition.x, _RightHand.localPosition.y, _RightHandPos.z);
                _RightHand.localScale = Vector3.one * 3;
            }

           

            // Type 6 plays the screen-hit clip and shakes the camera with intensity 15 for as long
            // as Hands_KillEff lasts.
            if (Type == 6)
            {
                _Hands_Animation.CrossFade("Villain_hitScreen", 0.1F);

                Hands_KillEff = Mathf.Clamp01(Hands_KillEff - 5 * Time.deltaTime);
                Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Hands_KillEff * 3, 0, 2);
                Cam._MyRgbSplit.visibility = Mathf.Clamp(Hands_KillEff * 2, 1, 1.5f);

                Cam.Shake_Timer = Hands_KillEff;
                Cam.Shake_Intensity = 15;
            }
        }

        if (State == 201)
        {
            // Counts down 4 s. The GUI override fades from 1 to 0, and for Type 6 the ending
            // glitch rises from 0 to 10; for example, Timer 2 gives 5.
            Timer -= 1 * Time.deltaTime;

            if (Type == 6)
            {
                Cam.EndingGlitchAmount = ((4 - Timer) / 4) * 10;
            }
            IngameGui.VillainOverrideGui = Mathf.Clamp01(Timer / 4);

            if (Timer <= 0)
            {
                State = 300;
                Timer = 1;

                Audio_Laughing.pitch = 1;
                Audio_Laughing.Play();
                IngameGui.VillainOverrideGui = 0;

                PlayAnim("laughing");

                Particles1.Stop();
            }

            // Type 0 hands move at 10 units per second toward the random x targets that KillEffect
            // picked.
            if (Type == 0)
            {
                _Hands_Animation.CrossFade("Villain_Hands_kill", 0.3F);

                Hands_KillEff = Mathf.Clamp01(Hands_KillEff - 5 * Time.deltaTime);
                Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Hands_KillEff * 3, 0, 2);
                Cam._MyRgbSplit.visibility = Mathf.Clamp(Hands_KillEff * 2, 1, 1.5f);

                _LeftHand.position = new Vector3(Mathf.MoveTowards(_LeftHand.position.x, HandLeft_KillPosX, 10 * Time.deltaTime), LevelCenter.y, LevelCenter.z);
                _LeftHand.localPosition = new Vector3(_LeftHand.localPosition.x, _LeftHand.localPosition.y, _LeftHandPos.z);
                _LeftHand.localScale = Vector3.one * 3;

                _RightHand.position = new Vector3(Mathf.MoveTowards(_RightHand.position.x, HandRight_KillPosX, 10 * Time.deltaTime), LevelCenter.y, LevelCenter.z);
                _RightHand.localPosition = new Vector3(_RightHand.localPosition.x, _RightHand.localPosition.y, _RightHandPos.z);
                _RightHand.localScale = Vector3.one * 3;
            }

           

            if (Type == 6)
            {
                _Hands_Animation.CrossFade("Villain_hitScreen", 0.1F);

                Hands_KillEff = Mathf.Clamp01(Hands_KillEff - 5 * Time.deltaTime);
                Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Hands_KillEff * 3, 0, 2);
                Cam._MyRgbSplit.visibility = Mathf.Clamp(Hands_KillEff * 2, 1, 1.5f);

                Cam.Shake_Timer = Hands_KillEff;
                Cam.Shake_Intensity = 5;
            }
        }

        if (State == 300)
        {
            // State 300 turns into 301 within the same frame.
            State = 301;
            Timer = 1;
        }

        if (State == 301)
        {
            // State 301 is never left. Timer keeps falling below 0 while the RGB split eases off
            // and the hands drift back to rest at scale 2.5.
            Timer -= 1 * Time.deltaTime;

            Cam._MyRgbSplit.Rnd_amount = Mathf.Clamp(Timer * 3, 0, 2);
            Cam._MyRgbSplit.visibility = Mathf.Clamp(Timer * 2, 1, 1.5f);

            if (Type == 6)
            {
                // For Type 6, the ending black fade rises from 0 to 1 over the first second.
                Cam.EndingGlitchAmount = 10;
                IngameGui.EndingBlackFade = 1 - Timer;
            }

            _Hands_Animation.CrossFade("anim2", 0.3F);
            _LeftHand.localPosition = Vector3.Lerp(_LeftHand.localPosition, _LeftHandPos, 3 * Time.deltaTime);
            _LeftHand.localScale = Vector3.one * 2.5F;

            _RightHand.localPosition = Vector3.Lerp(_RightHand.localPosition, _RightHandPos, 3 * Time.deltaTime);
            _RightHand.localScale = Vector3.one * 2.5F;
        }

        if (State == 1000)
        {
            // From here on, Type 1 is handled as Type 0, so the idle hand bob applies to it while
            // it leaves.
            if (Type == 1)
            {
                Type = 0;
            }

            Timer -= 1 * Time.deltaTime;

            _Hands_Animation.CrossFade("anim2", 0.3F);
            // Lerp clamps t, so the scale shrinks from full to zero over 1 s. The pivot keeps
            // rising at 30 units per second in world space, because only _Transform is rebuilt
            // each frame.
            VillainPivot.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, Timer);
            VillainPivot.Translate(Vector3.up * 30 * Time.deltaTime, Space.World);

            // After 2 s the bubble is removed and the GUI override is reset; after 4 s the owner
            // destroys the network object.
            if (Timer <= -1)
            {
                if (_ChatMsg != null)
                {
                    Destroy(_ChatMsg);
                }

                IngameGui.VillainOverrideGui = 0;
            }
            if (Timer <= -3)
            {
                if (_PhotonView.isMine)
                {
                    PhotonNetwork.Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Jumps straight to the given state and timer on the frame when L is pressed. GetKeyDown is
    /// true only on that frame, so this must be called from per-frame code.
    /// </summary>
    void SkipDialog(int _State, float _Timer)
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            State = _State;
            Timer = _Timer;
        }
    }

    /// <summary>
    /// "0" strikes with the left hand and "1" with the right; any other string only restarts the
    /// flash. The new target x is random within the level bounds: with center 0 and extents 50, a
    /// roll of 0.4 gives 20.
    /// </summary>
    public void KillEffect(string _hand)
    {
        Hands_KillEff = 1;
        if (_hand == "0")
        {
            Audio_Kill0.pitch = Random.Range(1f, 2f);
            Audio_Kill0.Play();
            HandLeft_KillPosX = _LevelSettings.LevelBounds.center.x + _LevelSettings.LevelBounds.extents.x * Random.Range(-1f, 1f);
        }
        if (_hand == "1")
        {
            Audio_Kill1.pitch = Random.Range(1f, 2f);
            Audio_Kill1.Play();
            HandRight_KillPosX = _LevelSettings.LevelBounds.center.x + _LevelSettings.LevelBounds.extents.x * Random.Range(-1f, 1f);
        }
    }

    private void PlayHandsAnim(string _Anim, float _Crossfade)
    {
        _Hands_Animation.CrossFade(_Anim, _Crossfade);
    }

    /// <summary>
    /// Makes the face child whose lowercase name matches active and hides all others; if none
    /// matches, the neutral child is shown instead. Then it sets the face speed and restarts the
    /// squash and the hand speed-up. For example, "Smiling" becomes "smiling" with speed 2, and an
    /// empty name gives "neutral", also at speed 2.
    /// </summary>
    private void PlayAnim(string _Anim)
    {
        _Anim = _Anim.ToLower();
        bool _Found = false;
        foreach (Transform _Child in _Faces_Transform)
        {
            if (_Child.gameObject.name.ToLower() == _Anim)
            {
                _Child.gameObject.SetActive(true);
                _Found = true;
            }
            else
            {
                _Child.gameObject.SetActive(false);
            }
        }

        if (_Found) //when anim found
        {
            _Faces_CurrentAnim = _Anim;
        }
        else //when anim not found set face to neutral
        {
            // The loop above has already hidden every child, so only the neutral one is shown
            // again.
            _Faces_CurrentAnim = "neutral";
            foreach (Transform _Child in _Faces_Transform)
            {
                if (_Child.gameObject.name.ToLower() == "neutral")
                {
                    _Child.gameObject.SetActive(true);
                    break;
                }
            }
        }



        // Names that are not in the table, such as a child added later, play at speed 1.
        if (_Faces_Animation_Speed.Contains(_Faces_CurrentAnim))
        {
            _Faces_Current_Speed = (float)_Faces_Animation_Speed[_Faces_CurrentAnim];
        }
        else
        {
            _Faces_Current_Speed = 1;
        }

        // Restarts the 1.25 s squash from the current time and sets the hands to full agitation,
        // which then decays in LateUpdate.
        _Faces_ScaleVal = 1;
        _Faces_ScaleValStartTime = Time.time;

        _Hands_MoveVal = 1;
    }
}
