/*
 * Runs the unlock feedback loop. It takes queued unlock requests from a static list and turns
 * cleared rooms into progress points on a 100-point bar, awarding a random locked item each time
 * the bar fills. Unlocks and progress are saved through ES3 and PlayerPrefs, and an animated IMGUI
 * popup is drawn for each one. The State field links Update and OnGUI: 0 is idle, 1 is the
 * progress bar, 100 is an item popup, 200 a character popup and 300 a skin popup. Update only
 * starts new work while State is 0, so popups appear one at a time in queue order.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlockManager : MonoBehaviour
{
    /// <summary>
    /// Shared queue of unlock requests. Element 0 is the command string, element 1 is an int item
    /// index for "UnlockItem" or a character name for "UnlockChar", and an optional element 2
    /// carries challenge text whose part after the first ':' is shown as a header.
    /// </summary>
    public static List<object[]> NewUnlocks = new List<object[]>();
    /// <summary>
    /// 0 idle, 1 progress bar, 100 item, 200 character, 300 skin; both Update and OnGUI branch on
    /// this value.
    /// </summary>
    int State;
    /// <summary>
    /// In idle it counts up while all players are dead; in a popup it counts down from the duration
    /// set by whichever method started it.
    /// </summary>
    float Timer;
    public int bla;
    /// <summary>
    /// Points waiting to be moved onto the progress bar; GiveExp adds 9 per cleared room and spends
    /// at most enough to reach 100.
    /// </summary>
    public int ProgressToSpend;
    /// <summary>
    /// Saved progress before the current spend; the bar shows OldProgress + ProgressAnim, which
    /// climbs toward NewProgress.
    /// </summary>
    int OldProgress;
    int NewProgress;
    float ProgressAnim;
    /// <summary>
    /// Origin and per-axis scale of the GUI matrix used for the pop-in wobble and the closing
    /// shrink.
    /// </summary>
    Vector3 MatrixPos = Vector3.zero;
    float MatrixScaleX = 1;
    float MatrixScaleY = 1;
    float MatrixScaleValStartTime;
    /// <summary>
    /// Strength of the wobble, set to 1 when a popup starts and decayed to 0 in Update.
    /// </summary>
    float MatrixScaleVal = 1;
    Texture ItemUnlock_Icon;
    string ItemUnlock_StatText = string.Empty;
    string ItemUnlock_StatTextBlack = string.Empty;
    int ItemUnlock_Rarity;
    string CharUnlock_Name = string.Empty;
    Texture[] CharUnlock_Anim = new Texture[0];
    string TextUnlock_Title = string.Empty;
    string TextUnlock_Name = string.Empty;
    /// <summary>
    /// Challenge title shown above item, character and skin popups when not empty.
    /// </summary>
    string ChallengeUnlock = string.Empty;
    public Font _Font;
    public Texture whitePixel;
    public Texture FadeTex;
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        // New popups or progress steps start only from idle, so a running popup is never replaced
        // mid-way.
        if (State == 0)
        {
            // Queued unlocks are handled before any pending progress points.
            if (NewUnlocks.Count > 0)
            {
                // Cleared first so a challenge title from an earlier entry is not shown with this
                // one.
                ChallengeUnlock = string.Empty;
                if ((string)NewUnlocks[0][0] == "UnlockItem")
                {
                    // UnlockItem does nothing for an item that is already unlocked; State then
                    // stays 0 and the next entry is handled on the next frame.
                    UnlockItem((int)NewUnlocks[0][1]);
                    print(NewUnlocks[0].Length);
                    if (NewUnlocks[0].Length > 2)
                    {
                        // Splits on ':' and keeps the text between the first and second colon,
                        // e.g. "Challenge:Reach floor 5" gives "Reach floor 5"; the string needs
                        // at least one ':'.
                        ChallengeUnlock = ((string)(NewUnlocks[0][2])).Split(":"[0])[1];
                    }
                    NewUnlocks.RemoveAt(0);
                }
                else if ((string)NewUnlocks[0][0] == "UnlockRandomItem")
                {
                    // Element 1, if present, is ignored here; the item is chosen at random.
                    UnlockRandomItem();
                    NewUnlocks.RemoveAt(0);
                }
                else if ((string)NewUnlocks[0][0] == "UnlockChar")
                {
                    // The name is also used as a folder under Resources/MapPlayerAnim to load its
                    // frames.
                    UnlockChar((string)NewUnlocks[0][1]);
                    if (NewUnlocks[0].Length > 2)
                    {
                        ChallengeUnlock = ((string)(NewUnlocks[0][2])).Split(":"[0])[1];
                    }
                    NewUnlocks.RemoveAt(0);
                }
                else if ((string)NewUnlocks[0][0] == "UnlockRandomSkin")
                {
                    UnlockRandomSkin();
                    NewUnlocks.RemoveAt(0);
                }
            }
            else if ((ProgressToSpend > 0 || (LevelMaster.LevelIndex <= 0 && MainNetwork.RoomsCleared > 0)))
            {
                GiveExp();
            }
            else
            {
                // After all players die, waits for 0.7 seconds of uninterrupted death before
                // converting cleared rooms; the timer resets as soon as they are not all dead.
                if (MainNetwork.AllPlayersDead)
                {
                    Timer += Time.deltaTime;
                    if (Timer >= 0.7f)
                    {
                        GiveExp();
                    }
                }
                else
                {
                    Timer = 0.0f;
                }
            }
        }
        if (State > 0)
        {
            // Decays at 3 per second, so the wobble fades out about a third of a second after a
            // popup starts.
            MatrixScaleVal = Mathf.Clamp01(MatrixScaleVal - 3.0f * Time.deltaTime);
            // PingPong over length 1 repeats every 2 units, and time is scaled by 10, so the
            // wobble cycles every 0.2 s. Y swings between 0.9 and 1.8 and X between 1.0 and 1.3,
            // with X a quarter cycle out of phase. Both blend back to 1 as MatrixScaleVal falls;
            // at 0.5, a Y peak is Lerp(1, 1.8, 0.5) = 1.4.
            MatrixScaleY = Mathf.Lerp(1.0f, 0.9f + (Mathf.SmoothStep(0.0f, 1.0f, Mathf.PingPong((Time.time - MatrixScaleValStartTime) * 10.0f, 1.0f))) * 0.9f, MatrixScaleVal);
            MatrixScaleX = Mathf.Lerp(1.0f, 1.0f + (Mathf.SmoothStep(0.0f, 1.0f, Mathf.PingPong((Time.time - MatrixScaleValStartTime) * 10.0f + 0.5f, 1.0f))) * 0.3f, MatrixScaleVal);

            // Timer counts down here, so this applies only in the last 0.125 s, where the scale
            // drops linearly to zero and the popup closes. At Timer 0.0625 the scale is 0.5.
            if ((Timer * 8.0f) <= 1.0f)
            {
                MatrixScaleY = Mathf.Clamp01(Timer * 8.0f);
                MatrixScaleX = Mathf.Clamp01(Timer * 8.0f);
            }

            if (State == 1)
            {
                // Fills 25 points per second, e.g. 9 points from one room take 0.36 s.
                ProgressAnim += 25.0f * Time.deltaTime;

                if ((OldProgress + ProgressAnim) >= NewProgress)
                {
                    // Clamped so the bar stops exactly on the target.
                    ProgressAnim = NewProgress - OldProgress;
                    if (NewProgress >= 100)
                    {
                        // A full bar awards a random item. State is set to 0 first, so if nothing
                        // is left to unlock the manager simply returns to idle. The challenge
                        // header is cleared so this popup has none.
                        State = 0;
                        UnlockRandomItem();
                        ChallengeUnlock = string.Empty;
                    }
                    else
                    {
                        // Holds the bar on screen for the rest of the 5 s set in GiveExp. Points
                        // still in ProgressToSpend start another GiveExp once idle.
                        Timer -= Time.deltaTime;
                        if (Timer <= 0.0f)
                        {
                            State = 0;
                        }
                    }
                }
            }
            if (State >= 100)
            {
                // Counts down the duration set by UnlockItem, UnlockChar or UnlockRandomSkin (10,
                // 10 or 7 s).
                Timer -= Time.deltaTime;
                if (Timer <= 0.0f)
                {
                    State = 0;
                }
            }
        }
    }
    /// <summary>
    /// Converts cleared rooms into points and moves as many as fit onto the saved 100-point bar,
    /// saving the result before the animation plays. For example, with saved Progress 95 and 18
    /// points, NewProgress becomes 100 with 13 points left. ProgressLevel is incremented and
    /// Progress saved as 0, the bar animates 95 to 100, and an item is unlocked. A later GiveExp
    /// then spends the remaining 13 from 0.
    /// </summary>
    void GiveExp()
    {
        ProgressAnim = 0;

        ProgressToSpend += MainNetwork.RoomsCleared * 9;
        // Zeroed so each cleared room is counted only once.
        MainNetwork.RoomsCleared = 0;

        if (ProgressToSpend > 0)
        {
            List<int> LockedIndex = new List<int>();
            int ItemIndex = 0;
            // An item's position in ItemList.Items is its id. Candidates carry a "Locked" key and
            // lack "DontUnlockExp".
            foreach (Dictionary<string, object> Item in ItemList.Items)
            {
                if (Item.ContainsKey("Locked") && !Item.ContainsKey("DontUnlockExp"))
                {
                    LockedIndex.Add(ItemIndex);
                }
                ItemIndex++;
            }
            // Keeps only candidates not already in the saved unlocked list.
            List<int> UnlockedItems = ItemList.Load_UnlockedItems();
            List<int> UnlockableItems = new List<int>();
            foreach (int i in LockedIndex)
            {
                if (!UnlockedItems.Contains(i))
                {
                    UnlockableItems.Add(i);
                }
            }

            if (UnlockableItems.Count > 0)
            {
                OldProgress = ES3.Load<int>("Progress", MainNetwork._ES3Settings);
                NewProgress = OldProgress;
                // Spends one point at a time until the bar reaches 100 or the points run out.
                while (NewProgress < 100 && ProgressToSpend > 0)
                {
                    NewProgress++;
                    ProgressToSpend -= 1;
                }
                if (NewProgress < 100)
                {
                    ES3.Save<int>("Progress", NewProgress, MainNetwork._ES3Settings);
                    print("Just Adding ProgressPoints...");
                }
                // On reaching 100 the saved progress resets to 0 and the level rises. OldProgress
                // and NewProgress keep the pre-reset values so the bar still animates up to 100.
                if (NewProgress >= 100)
                {
                    int Level = ES3.Load<int>("ProgressLevel", MainNetwork._ES3Settings) + 1;
                    print("Reached New Level: "+Level);
                    ES3.Save<int>("ProgressLevel", Level, MainNetwork._ES3Settings);
                    ES3.Save<int>("Progress", 0, MainNetwork._ES3Settings);
                }
                State = 1;
                // Hold time once the bar reaches its target; it also drives the closing shrink.
                Timer = 5.0f;
                MatrixScaleValStartTime = Time.time;
                MatrixScaleVal = 1;
            }
            else
            {
                // With nothing left to unlock, pending points are discarded so idle stops calling
                // GiveExp.
                ProgressToSpend = 0;
            }
        }
    }

    /// <summary>
    /// Uses the same filter as GiveExp and picks one remaining locked item uniformly. Random.Range
    /// with int bounds excludes the upper bound. If none remain, only a message is printed and
    /// State is unchanged.
    /// </summary>
    void UnlockRandomItem()
    {
        List<int> LockedIndex = new List<int>();
        int ItemIndex = 0;
        foreach (Dictionary<string, object> Item in ItemList.Items)
        {
            if (Item.ContainsKey("Locked") && !Item.ContainsKey("DontUnlockExp"))
            {
                LockedIndex.Add(ItemIndex);
            }
            ItemIndex++;
        }
        List<int> UnlockedItems = ItemList.Load_UnlockedItems();
        List<int> UnlockableItems = new List<int>();
        foreach (int i in LockedIndex)
        {
            if (!UnlockedItems.Contains(i))
            {
                UnlockableItems.Add(i);
            }
        }

        if (UnlockableItems.Count > 0)
        {
            UnlockItem(UnlockableItems[Random.Range(0, UnlockableItems.Count)]);
        }
        else
        {
            print("No item left to unlock");
        }
    }

    /// <summary>
    /// For an id not yet unlocked, this saves it and caches its icon, rarity and two stat texts for
    /// OnGUI. It then sets a per-item "NewUnlocked" PlayerPrefs flag, starts a 10 s item popup and
    /// plays a sound. An id already in the list leaves everything unchanged.
    /// </summary>
    void UnlockItem(int _ItemID)
    {
        List<int> UnlockItems = ItemList.Load_UnlockedItems();

        if (!UnlockItems.Contains(_ItemID))
        {
            if (!UnlockItems.Contains(_ItemID))
            {
                UnlockItems.Add(_ItemID);
                ItemList.Save_UnlockedItems(UnlockItems);
            }
            ItemUnlock_Icon = (Texture)ItemList.Items[_ItemID]["IconTex"];
            ItemUnlock_Rarity = (int)ItemList.Items[_ItemID]["Rarity"];
            // The last argument selects the coloured text or the black variant, which OnGUI draws
            // underneath as an outline.
            ItemUnlock_StatText = ItemList.GetStatText(_ItemID, 1.1f, 0);
            ItemUnlock_StatTextBlack = ItemList.GetStatText(_ItemID, 1.1f, 1);
            PlayerPrefs.SetInt("NewUnlocked" + _ItemID, 1);
            State = 100;
            Timer = 10.0f;
            MatrixScaleValStartTime = Time.time;
            MatrixScaleVal = 1;

            // The spawned audio object is destroyed after 10 s.
            GameObject Audio = (GameObject)Instantiate(Resources.Load("Audio/Audio_ItemUnlock"), transform.position, Quaternion.identity);
            Destroy(Audio, 10.0f);
            Audio.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Adds the name to the "UnlockedChars_V2" list, which defaults to empty if nothing is saved.
    /// It then loads the character's animation frames and starts a 10 s character popup. A name
    /// already in the list does nothing.
    /// </summary>
    void UnlockChar(string _Char)
    {
        List<string> UnlockedChars = ES3.Load<List<string>>("UnlockedChars_V2", new List<string>(), MainNetwork._ES3Settings);

        if (!UnlockedChars.Contains(_Char))
        {
            if (!UnlockedChars.Contains(_Char))
            {
                UnlockedChars.Add(_Char);
                ES3.Save<List<string>>("UnlockedChars_V2", UnlockedChars, MainNetwork._ES3Settings);
            }

            // Frames are played in the order LoadAll returns them.
            Object[] resourceChars = Resources.LoadAll("MapPlayerAnim/" + _Char, typeof(Texture));
            Texture[] Anims = new Texture[resourceChars.Length];
            for (int i = 0; i < resourceChars.Length; i++)
            {
                Anims[i] = (Texture)resourceChars[i];
            }


            // Rich-text size tag so the name renders at 70 regardless of the label font size.
            CharUnlock_Name = "<size=70>" + _Char + "</size>";
            CharUnlock_Anim = Anims;
            State = 200;
            Timer = 10.0f;
            MatrixScaleValStartTime = Time.time;
            MatrixScaleVal = 1;
            PlayerPrefs.SetInt("NewUnlockedChar" + _Char, 1);

            GameObject Audio = (GameObject)Instantiate(Resources.Load("Audio/Audio_ItemUnlock"), transform.position, Quaternion.identity);
            Destroy(Audio, 10.0f);
            Audio.GetComponent<AudioSource>().Play();
        }

    }



    /// <summary>
    /// Picks a random skin material whose name is neither already unlocked nor contains "Level". It
    /// saves the updated "UnlockedSkins" list and starts a 7 s popup. If no skin qualifies, nothing
    /// is shown.
    /// </summary>
    void UnlockRandomSkin()
    {
        List<string> UnlockedSkins = ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings);
        List<Object> AllSkins = new List<Object>(Resources.LoadAll("Materials/PlayerSkins", typeof(Material)));

        string NewUnlockedSkin = string.Empty;
        // Each pass either picks a skin or removes the rejected one, so the loop ends after at
        // most one pass per material.
        while (AllSkins.Count > 0 && NewUnlockedSkin == string.Empty)
        {
            int index = Random.Range(0, AllSkins.Count);
            if (!UnlockedSkins.Contains(AllSkins[index].name) && !AllSkins[index].name.Contains("Level"))
            {
                NewUnlockedSkin = AllSkins[index].name;
            }
            else
            {
                AllSkins.RemoveAt(index);
            }
        }

        if (NewUnlockedSkin != string.Empty)
        {
            UnlockedSkins.Add(NewUnlockedSkin);
            ES3.Save<List<string>>("UnlockedSkins", UnlockedSkins, MainNetwork._ES3Settings);


            TextUnlock_Title = "Skin";
            TextUnlock_Name = NewUnlockedSkin;
            PlayerPrefs.SetInt("NewUnlockedSkin" + NewUnlockedSkin, 1);
            State = 300;
            Timer = 7.0f;
            MatrixScaleValStartTime = Time.time;
            MatrixScaleVal = 1;

            GameObject Audio = (GameObject)Instantiate(Resources.Load("Audio/Audio_ItemUnlock"), transform.position, Quaternion.identity);
            Destroy(Audio, 10.0f);
            Audio.GetComponent<AudioSource>().Play();
        }
    }

    void OnGUI()
    {
        // Nothing is drawn while idle.
        if (State == 0) return;


        MatrixPos.x = Screen.width * 0.5f;
        MatrixPos.y = Screen.height * 0.25f;

        GUI.depth = -22;

        // Layout is authored for a 1080-pixel-high screen; at 720 px, Res is 0.667 and everything
        // is drawn at two thirds size.
        float Res = Screen.height / 1080.0f;

        // The extra translation keeps local point (w/2 - 200, h/2) fixed at screen point
        // (Screen.width - 200*Res, 0.75*Screen.height) for any scale. Popups therefore grow,
        // wobble and shrink about that point near the right edge, three quarters of the way down.
        GUI.matrix = Matrix4x4.TRS(MatrixPos + Vector3.up * (Screen.height * 0.5f * (1.0f - MatrixScaleY)) + Vector3.right * (Screen.width * 0.5f * (1.0f - MatrixScaleX)), Quaternion.identity, new Vector3(1.0f * Res * MatrixScaleX, 1.0f * Res * MatrixScaleY, 1));


        // Screen size in 1080-based units, so that w*0.5 maps back to the screen centre through
        // the matrix.
        float w = ((Screen.width * (1.0f / Res)));
        float h = ((Screen.height * (1.0f / Res)));

        GUI.skin.font = _Font;

        if (State == 1)
        {
            GUI.color = new Color(0, 0, 0, 0.5f);
            // Panels span 400 units to the left of w*0.5, which the matrix places at the right of
            // the screen.
            GUI.DrawTexture(new Rect((w * 0.5f) - 400 + 2, (h * 0.5f) - 75, 400, 150), FadeTex, ScaleMode.ScaleAndCrop);

            int offset = -13;

            GUI.skin.label.fontSize = 50;
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
            // Four dark copies offset diagonally by 4 form an outline; the light label drawn last
            // sits on top.
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 + offset - 4, 400, 100), "Progress");
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 + offset + 4, 400, 100), "Progress");
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 + offset - 4, 400, 100), "Progress");
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 + offset + 4, 400, 100), "Progress");
            GUI.color = Color.white * 0.9f;
            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 75 + offset, 400, 100), "Progress");
            GUI.skin.label.alignment = TextAnchor.UpperLeft;

            GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
            // Light frame 312x72, dark inner 306x66, then the 300x60 bar, each inset by 3 units.
            GUI.DrawTexture(new Rect((w * 0.5f) - 200 - 150 - 6, (h * 0.5f) - 30 + 31 + offset - 6, 312, 72), whitePixel, ScaleMode.ScaleAndCrop);
            GUI.color = new Color(0.03f, 0.03f, 0.03f, 0.8f);
            GUI.DrawTexture(new Rect((w * 0.5f) - 200 - 150 - 3, (h * 0.5f) - 30 + 31 + offset - 3, 306, 66), whitePixel, ScaleMode.ScaleAndCrop);

            GUI.color = Color.HSVToRGB(Mathf.Repeat(Time.time * 0.4f, 1.0f), 1.0f, 1.0f);
            // Width is 3 units per point, e.g. 50 points gives 150. The hue cycles every 2.5 s.
            GUI.DrawTexture(new Rect((w * 0.5f) - 200 - 150, (h * 0.5f) - 30 + 31 + offset, Mathf.Lerp(0.0f, 300.0f, (OldProgress + ProgressAnim) / 100.0f), 60), whitePixel, ScaleMode.ScaleAndCrop);



            GUI.skin.label.fontSize = 50;
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
            // Eight dark copies, diagonal and axis-aligned, give a thicker outline for the number.
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 30 + 31 + offset - 4, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 30 + 31 + offset + 4, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 30 + 31 + offset - 4, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 30 + 31 + offset + 4, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));

            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 30 + 31 + offset, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 30 + 31 + offset, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));

            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 30 + 31 + offset - 4, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));
            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 30 + 31 + offset + 4, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));
            GUI.color = Color.white * 0.9f;
            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 30 + 31 + offset, 400, 60), (Mathf.Round(OldProgress + ProgressAnim) + "/100"));
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }


        if (State >= 100)
        {
            // Header above any unlock popup whose queue entry carried challenge text.
            if (ChallengeUnlock != string.Empty)
            {
                int offsety = -80;

                GUI.color = new Color(0.20f, 0.20f, 0.20f, 0.5f);
                GUI.DrawTexture(new Rect((w * 0.5f) - 670 + 2, (h * 0.5f) - 200 + offsety, 670, 70), FadeTex, ScaleMode.ScaleAndCrop);

                GUI.skin.label.fontSize = 40;
                GUI.skin.label.alignment = TextAnchor.UpperCenter;
                string Text = "Challenge accomplished!\n'" + ChallengeUnlock + "'";
                GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
                GUI.Label(new Rect((w * 0.5f) - 700 + 60 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 8 - 4, 700, 200), Text);
                GUI.Label(new Rect((w * 0.5f) - 700 + 60 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 8 + 4, 700, 200), Text);
                GUI.Label(new Rect((w * 0.5f) - 700 + 60 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 8 - 4, 700, 200), Text);
                GUI.Label(new Rect((w * 0.5f) - 700 + 60 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 8 + 4, 700, 200), Text);

                GUI.color = Color.Lerp(Color.white * 0.8f, Color.white, Mathf.PingPong(Time.time * 2.5f, 1.0f));
                GUI.color = Color.Lerp(Color.white, Color.HSVToRGB(Mathf.Repeat(Time.time * 0.3f, 1.0f), 1.0f, 1.0f), 0.5f);

                GUI.Label(new Rect((w * 0.5f) - 700 + 60, (h * 0.5f) - 75 - 91 - 16 + offsety - 8, 700, 300), Text);
                GUI.skin.label.alignment = TextAnchor.UpperLeft;
            }
        }
        if (State == 100)
        {
            GUI.skin.label.fontSize = 0;
            // Font size 0 uses the skin default. The stat text's height at 400 wide extends the
            // backing panel below its fixed 292 units.
            float textHeight = GUI.skin.label.CalcHeight(new GUIContent(ItemUnlock_StatText), 400);
            int offsety = -10;

            GUI.color = new Color(0, 0, 0, 0.5f);
            GUI.DrawTexture(new Rect((w * 0.5f) - 400 + 2, (h * 0.5f) - 200, 400, 292 + textHeight), FadeTex, ScaleMode.ScaleAndCrop);
            GUI.skin.label.fontSize = 60;
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            string Text = "New Item\nUnlocked!";
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);

            GUI.color = Color.Lerp(Color.white * 0.9f, Color.white, Mathf.PingPong(Time.time * 1.0f, 1.0f));

            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 75 - 91 - 16 + offsety, 400, 100), Text);
            GUI.skin.label.alignment = TextAnchor.UpperLeft;

            // Keeps the icon's proportions when scaled to Size.
            float aspect = (float)ItemUnlock_Icon.width / ItemUnlock_Icon.height;
            // PingPong over 4 minus 3, clamped, is non-zero only in the top quarter of each 1.45 s
            // cycle. The icon briefly grows from 150 toward 165, e.g. a PingPong of 3.5 gives
            // about 158.
            int Size = 150 + Mathf.RoundToInt(15.0f * (Mathf.SmoothStep(0.0f, 1.0f, Mathf.Clamp01(-3.0f + Mathf.PingPong(Time.time * 5.5f, 4f)))));


            // Saved before the rotation and restored after the icon, so the text below is not
            // rotated.
            Matrix4x4 GUIMatrix = GUI.matrix;
            // Swings between -7.5 and +7.5 degrees. The pivot is given in screen pixels at the
            // icon centre, matching the fixed point described above.
            GUIUtility.RotateAroundPivot(((-0.5f + Mathf.SmoothStep(0.0f, 1.0f, Mathf.PingPong(Time.time * 1.3f,1.0f)))) * 15.0f, new Vector2(Screen.width - (400 * Res) * 0.5f, (Screen.height * 0.75f) + (offsety*Res)));

            // Rarity 0 grey-blue, 1 green, 2 red, 10 orange, 20 purple; any other value stays
            // black.
            Color lightColor = Color.black;
            if (ItemUnlock_Rarity == 0)
            {
                lightColor = new Color(174.0f / 255, 190.0f / 255, 203.0f / 255);
            }
            if (ItemUnlock_Rarity == 1)
            {
                lightColor = new Color(0.0f, 200.0f / 255, 17.0f / 255);
            }
            if (ItemUnlock_Rarity == 2)
            {
                lightColor = new Color(1.0f, 0, 0);
            }
            if (ItemUnlock_Rarity == 10)
            {
                lightColor = new Color(216.0f / 255, 112.0f / 255, 0 / 255);
            }
            if (ItemUnlock_Rarity == 20)
            {
                lightColor = new Color(209.0f / 255, 0.0f, 255.0f / 255);
            }

            Vector2 Offset = Vector2.zero;
            // Rarities above 0 get a coloured glow of 16 icon copies placed on a circle of radius
            // 10.
            if (ItemUnlock_Rarity > 0)
            {
                GUI.color = lightColor;
                for (int j = 16; j > 0; j--)
                {
                    Offset = Quaternion.Euler(0, 0, (360.0f) * (j / 16.0f)) * Vector2.up * 10.0f;
                    GUI.DrawTexture(new Rect((w * 0.5f) - 200 - Size * aspect * 0.5f + Offset.x, (h * 0.5f) - Size * 0.5f + offsety + Offset.y, Size * aspect, Size), ItemUnlock_Icon, ScaleMode.ScaleToFit);
                }
            }



            // Dark outline of 16 copies at radius 7, drawn over the glow and under the final icon.
            GUI.color = new Color(0.1f, 0.1f, 0.1f, 1);
            for (int j = 16; j > 0; j--)
            {
                Offset = Quaternion.Euler(0, 0, (360.0f) * (j / 16.0f)) * Vector2.up * 7.0f;
                GUI.DrawTexture(new Rect((w * 0.5f) - 200 - Size * aspect * 0.5f + Offset.x, (h * 0.5f) - Size * 0.5f + offsety + Offset.y, Size * aspect, Size), ItemUnlock_Icon, ScaleMode.ScaleToFit);
            }

            GUI.color = lightColor;
            GUI.color = Color.Lerp(GUI.color, Color.grey, 0.1f);
            // Color.Lerp clamps t. The term (-4 + 5*PingPong)*0.8 is positive only when PingPong
            // exceeds 0.8, so the tint flashes toward white briefly in each cycle.
            GUI.color = Color.Lerp(GUI.color, Color.white, (-4.0f + Mathf.PingPong(Time.time * 0.4f, 1.0f) * 5f) * 0.8f);
            GUI.color = Color.Lerp(GUI.color, Color.white, (-4.0f + Mathf.PingPong(Time.time * 1.2f, 1.0f) * 5f) * 0.8f);


            GUI.DrawTexture(new Rect((w * 0.5f) - 200 - Size * aspect * 0.5f, (h * 0.5f) - Size * 0.5f + offsety, Size * aspect, Size), ItemUnlock_Icon, ScaleMode.ScaleToFit);
            GUI.matrix = GUIMatrix;
            GUI.skin.label.fontSize = 0;


            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);

            // 16 copies of the black stat text at radius 3 outline the coloured text drawn after.
            for (int j = 16; j > 0; j--)
            {
                Offset = Quaternion.Euler(0, 0, (360.0f) * (j / 16.0f)) * Vector2.up * 3.0f;
                GUI.Label(new Rect((w * 0.5f) - 400 + Offset.x, (h * 0.5f) - 75 + 152 + 16 + offsety + Offset.y, 400, 1000), ItemUnlock_StatTextBlack);
            }
            GUI.color = Color.white;

            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 75 + 152 + 16 + offsety, 400, 1000), ItemUnlock_StatText);
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }

        if (State == 200)
        {
            GUI.skin.label.fontSize = 0;
            // Measures the tagged name text to size the panel in the same way as the item popup.
            float textHeight = GUI.skin.label.CalcHeight(new GUIContent(CharUnlock_Name), 400);
            GUI.color = new Color(0, 0, 0, 0.5f);
            GUI.DrawTexture(new Rect((w * 0.5f) - 400 + 2, (h * 0.5f) - 200, 400, 292 + textHeight), FadeTex, ScaleMode.ScaleAndCrop);

            int offsety = -10;
            GUI.skin.label.fontSize = 60;
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            string Text = "Character\nUnlocked!";
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);

            GUI.color = Color.Lerp(Color.white * 0.9f, Color.white, Mathf.PingPong(Time.time * 1.0f, 1.0f));

            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 75 - 91 - 16 + offsety, 400, 100), Text);
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
            GUI.color = Color.HSVToRGB(Mathf.Repeat(Time.time * 0.2f, 1.0f), 1.0f, 1.0f);

            int Size = 200;

            // Plays about 23 frames per second. Rounding Repeat(t, length - 1) gives indices 0 to
            // length - 1.
            GUI.DrawTexture(new Rect((w * 0.5f) - 200 - Size * 0.5f, (h * 0.5f) - Size * 0.5f + offsety, Size, Size), CharUnlock_Anim[Mathf.RoundToInt(Mathf.Repeat(Time.time * 23.0f, CharUnlock_Anim.Length - 1))], ScaleMode.ScaleToFit);
            GUI.skin.label.fontSize = 0;


            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
            Vector2 Offset = Vector2.zero;
            // Same 16-copy outline as the item stat text.
            for (int j = 16; j > 0; j--)
            {
                Offset = Quaternion.Euler(0, 0, (360.0f) * (j / 16.0f)) * Vector2.up * 3.0f;
                GUI.Label(new Rect((w * 0.5f) - 400 + Offset.x, (h * 0.5f) - 75 + 152 + 16 + offsety + Offset.y, 400, 1000), CharUnlock_Name);
            }
            GUI.color = Color.white;
            GUI.color = Color.Lerp(Color.HSVToRGB(Mathf.Repeat(Time.time * 0.2f, 1.0f), 1.0f, 1.0f), Color.white, 0.7f);
            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 75 + 152 + 16 + offsety, 400, 1000), CharUnlock_Name);
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }

        if (State == 300)
        {
            GUI.skin.label.fontSize = 50;
            GUI.color = new Color(0, 0, 0, 0.5f);
            // Fixed-height panel: title plus one name line.
            GUI.DrawTexture(new Rect((w * 0.5f) - 400 + 2, (h * 0.5f) - 200, 400, 163), FadeTex, ScaleMode.ScaleAndCrop);

            int offsety = -10;
            GUI.skin.label.fontSize = 60;
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            string Text = TextUnlock_Title + "\nUnlocked!";
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);

            GUI.color = Color.Lerp(Color.white * 0.9f, Color.white, Mathf.PingPong(Time.time * 1.0f, 1.0f));

            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 75 - 91 - 16 + offsety, 400, 100), Text);
            // Moves the name 73 units below the two-line title.
            offsety += 73;
            GUI.skin.label.fontSize = 55;
            Text = TextUnlock_Name;
            GUI.color = new Color(0.10f, 0.10f, 0.10f, 1);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 + 4, (h * 0.5f) - 75 - 91 - 16 + offsety - 4, 400, 100), Text);
            GUI.Label(new Rect((w * 0.5f) - 400 - 4, (h * 0.5f) - 75 - 91 - 16 + offsety + 4, 400, 100), Text);
            GUI.color = Color.Lerp(Color.HSVToRGB(Mathf.Repeat(Time.time * 0.2f, 1.0f), 1.0f, 1.0f), Color.white, 0.7f);
            GUI.Label(new Rect((w * 0.5f) - 400, (h * 0.5f) - 75 - 91 - 16 + offsety, 400, 100), Text);
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }

    }
}
