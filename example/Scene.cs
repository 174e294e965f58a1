// The host's part: builds in code what Unity's editor scenes and prefabs would hold (objects, inspector fields, prefabs), for the example and the tests.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Puts the game classes' shared static fields back to their starting values, then registers
	/// fresh prefab templates. Each run therefore starts from the same state, whatever an earlier
	/// run left behind. A non-null SaveFolder redirects persistentDataPath; null keeps the current
	/// path.
	/// </summary>
	public static void New(int LevelIndex, string SaveFolder = null)
	{
		PlayerLoop.Reset();
		if(SaveFolder != null)
		{
			Application.persistentDataPath = SaveFolder;
		}

		LevelMaster.LevelIndex = LevelIndex;
		LevelMaster.LevelObjects.Clear();
		LevelMaster.LocalLevelObjects.Clear();
		LevelMaster._LevelSettings_Hash.Clear();
		MainNetwork.PlayersComponents.Clear();
		MainNetwork.MyPlayer = null;
		MainNetwork.MyPlayerScript = null;
		MainNetwork.MyPlayerPhotonView = null;
		MainNetwork.DoCustomize = null;
		MainNetwork.DoCustomizeWhat = string.Empty;
		MainNetwork.RoomsCleared = 0;
		MainNetwork.GamePaused = false;
		MainNetwork.IsVillainScene = false;
		MainNetwork.IsEndingScene = false;
		MainNetwork.GameOverStatsTally.Clear();
		UnlockManager.NewUnlocks.Clear();
		ChallengesManager.ChallState.Clear();
		PlayerItems.HomingMissile_List.Clear();
		Twitch.ViewerBitsDrones.Clear();
		// A new list, not Clear: Save_UnlockedItems keeps the caller's list by reference, so
		// clearing could empty a list a caller still holds.
		ItemList.UnlockedItems = new List<int>();
		ItemNew.LastTimePickUp = 0;
		ShopOwner.ItemBought = 0;
		ZoneUnlockMsg.UnlockedZone = 0;
		Cam.Shake_Timer = 0;
		Cam.Shake_Intensity = 0;
		Cam.EndingGlitchAmount = 0;
		Cam.CameraGlitchTimer = 0;
		IngameGui.VillainOverrideGui = 0;
		IngameGui.VillainBlackFadeAlpha = 0;
		IngameGui.EndingBlackFade = 0;
		CagedChar.AudioVolume = 1;
		CagedChar.JustUnlocked = string.Empty;
		Music.TrackOverride = string.Empty;

		// Done last and on every call, so each scene gets its own templates. SpawnItem's
		// PhotonNetwork.Instantiate("ItemNew") depends on this registration.
		RegisterPrefabs();
	}

	/// <summary>
	/// The parent is attached before the position is set, so LocalPosition is relative to Parent,
	/// or a world position when Parent is null. Layer is looked up by name through
	/// LayerMask.NameToLayer; null keeps the default layer.
	/// </summary>
	public static GameObject Make(string Name, Transform Parent = null, Vector3 LocalPosition = default(Vector3), string Layer = null)
	{
		GameObject Obj = new GameObject(Name);
		if(Parent != null)
		{
			Obj.transform.parent = Parent;
		}
		Obj.transform.localPosition = LocalPosition;
		if(Layer != null)
		{
			Obj.layer = LayerMask.NameToLayer(Layer);
		}
		return Obj;
	}

	/// <summary>
	/// Templates start inactive. Under Unity's rules their components get no Start or Update while
	/// they sit registered, and Find&lt;T&gt; skips them.
	/// </summary>
	static GameObject Prefab(string Name)
	{
		GameObject Obj = new GameObject(Name);
		Obj.SetActive(false);
		return Obj;
	}

	/// <summary>
	/// Adds a MeshRenderer with its own GUI/Text Shader material, then a TextMesh. Callers set size
	/// and colour on the TextMesh that is returned.
	/// </summary>
	static TextMesh AddText(GameObject Obj)
	{
		Obj.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("GUI/Text Shader"));
		return Obj.AddComponent<TextMesh>();
	}

	/// <summary>
	/// Each call makes a new material, so setting sharedMaterial.color later tints only this
	/// object. BuildCopter and BuildHidingDude rely on this for their body colours.
	/// </summary>
	static Renderer AddQuad(GameObject Obj)
	{
		MeshRenderer _Renderer = Obj.AddComponent<MeshRenderer>();
		_Renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return _Renderer;
	}

	/// <summary>
	/// Every template is an inactive object registered with Resources under the name game code
	/// loads it by.
	/// </summary>
	static void RegisterPrefabs()
	{
		GameObject ChatMsg = Prefab("ChatMsg");
		ChatMsg.layer = LayerMask.NameToLayer("UI");
		TextMesh ChatText = AddText(ChatMsg);
		ChatText.fontSize = 30;
		ChatText.characterSize = 0.1f;
		ChatText.color = Color.white;
		ChatMsg.AddComponent<ChatMsg>();
		ChatMsg.AddComponent<TextOutline>();
		Resources.Register("ChatMsg", ChatMsg);

		QuadPrefab<NewProjectile>("NewProjectile");
		QuadPrefab<Missile_Explosion>("Missile_Explosion");
		QuadPrefab<TwitchBitsDrone>("TwitchBitsDrone");
		// Both names get the same GlitchPlane setup, but each registration is a separate object.
		QuadPrefab<GlitchPlane>("VillainPortalGlitchPlane");
		QuadPrefab<GlitchPlane>("VillainGlitchPlane1");

		GameObject Infected = Prefab("VillainGetsInfectedParticles");
		Infected.AddComponent<ParticleSystem>();
		Resources.Register("VillainGetsInfectedParticles", Infected);

		foreach(string Name in new string[] { "Audio/Audio_ItemUnlock", "Audio/Audio_ItemPickupB" })
		{
			// Substring(6) drops the "Audio/" prefix, so "Audio/Audio_ItemUnlock" names the object
			// "Audio_ItemUnlock". The template is still registered under the full path.
			GameObject Audio = Prefab(Name.Substring(6));
			Audio.AddComponent<AudioSource>();
			Resources.Register(Name, Audio);
		}

		Resources.Register("ItemNew", ItemPrefab());
	}

	/// <summary>
	/// The quad renderer exists before T is added, so T finds it from its first callback.
	/// </summary>
	static void QuadPrefab<T>(string Name) where T : Component
	{
		GameObject Obj = Prefab(Name);
		AddQuad(Obj);
		Obj.AddComponent<T>();
		Resources.Register(Name, Obj);
	}

	/// <summary>
	/// Builds the ItemNew hierarchy and hands each part to the matching ItemNew field. The icons,
	/// bling, particles and three texts all hang under MoveInterp, so moving that one transform
	/// moves everything visible. The collider, PhotonView and hidden-item audio stay on the root.
	/// </summary>
	static GameObject ItemPrefab()
	{
		GameObject Item = Prefab("ItemNew");
		Item.layer = LayerMask.NameToLayer("ItemPushColl");
		Item.AddComponent<PhotonView>();
		Item.AddComponent<SphereCollider>().radius = 0;
		Item.AddComponent<MyCharController>();
		ItemNew _ItemNew = Item.AddComponent<ItemNew>();

		Transform MoveInterp = Make("MoveInterp", Item.transform).transform;
		_ItemNew.MoveInterpTransform = MoveInterp;

		GameObject Icon = Make("Icon", MoveInterp);
		AddQuad(Icon);
		_ItemNew.Icon_Transform = Icon.transform;
		_ItemNew.Icon_ShinyEff = AddQuad(Make("ShinyEff", Icon.transform));

		// Negative z puts these parts in front of the icon as the camera sees them; Cam keeps 30
		// units back along z from the player. IconHidden sits 2 units forward and the texts 10.
		GameObject IconHidden = Make("IconHidden", MoveInterp, new Vector3(0, 0, -2));
		AddQuad(IconHidden);
		_ItemNew.IconHidden_Transform = IconHidden.transform;
		_ItemNew.IconHidden_Question = new Texture2D(32, 32);
		_ItemNew.IconHidden_Locked = new Texture2D(32, 32);

		GameObject Bling = Make("ItemBlingEffect", MoveInterp);
		AddQuad(Bling);
		_ItemNew.ItemBlingEffect_Transform = Bling.transform;
		_ItemNew.OutlineMat = new Material(Shader.Find("LinoUnlit"));
		_ItemNew.ItemParticles = Make("ItemParticles", MoveInterp).AddComponent<ParticleSystem>();

		GameObject StatText = Make("StatText", MoveInterp, new Vector3(0, 3, -10));
		AddText(StatText).fontSize = 30;
		StatText.AddComponent<ItemStatTextFade>().enabled = false;
		_ItemNew.StatText_Transform = StatText.transform;

		GameObject CostText = Make("CostText", MoveInterp, new Vector3(0, -3.5f, -10));
		AddText(CostText).fontSize = 30;
		_ItemNew.CostText_Transform = CostText.transform;

		GameObject LockedText = Make("LockedText", MoveInterp, new Vector3(0, -3, -10));
		AddText(LockedText).fontSize = 30;
		_ItemNew.LockedText_Transform = LockedText.transform;

		_ItemNew.Audio_ItemHidden = Make("Audio_ItemHidden", Item.transform).AddComponent<AudioSource>();
		return Item;
	}

	/// <summary>
	/// PhotonView is added before MainNetwork, so it is already there when MainNetwork wakes.
	/// MyInputManager and IngameGui get their own root objects, not children of MainNetwork.
	/// </summary>
	public static MainNetwork BuildMainNetwork()
	{
		GameObject Obj = Make("MainNetwork");
		Obj.AddComponent<PhotonView>();
		MainNetwork _MainNetwork = Obj.AddComponent<MainNetwork>();

		GameObject ZoneMsg = Make("ZoneUnlockMsg", Obj.transform);
		AddText(ZoneMsg);
		ZoneMsg.AddComponent<ZoneUnlockMsg>();

		Make("MyInputManager").AddComponent<MyInputManager>();
		Make("IngameGui").AddComponent<IngameGui>();
		return _MainNetwork;
	}

	/// <summary>
	/// LevelBounds is centred at (0, 10, Zpos) with size 80 × 40 × 10, covering x -40 to 40 and y
	/// -10 to 30. EnemyVars finds its room by rounding its z to the nearest 100, so enemies near a
	/// room built at Zpos 200 look up key 200.
	/// </summary>
	public static LevelSettings BuildRoom(int Zpos, string Event)
	{
		GameObject Room = Make("Room" + Zpos.ToString(), null, new Vector3(0, 0, Zpos));
		LevelSettings _LevelSettings = Room.AddComponent<LevelSettings>();
		_LevelSettings.Event = Event;
		_LevelSettings.LevelBounds = new Bounds(new Vector3(0, 10, Zpos), new Vector3(80, 40, 10));

		// A unit BoxCollider scaled to height 2 and centred at y -1 spans -2 to 0, so the walkable
		// top is y 0. At 200 units, the floor is wider than the 80-unit bounds.
		GameObject Floor = Make("Floor", Room.transform, new Vector3(0, -1, 0));
		Floor.transform.localScale = new Vector3(200, 2, 10);
		Floor.AddComponent<BoxCollider>();
		return _LevelSettings;
	}

	public static GameObject BuildWall(Vector3 Position, Vector3 Size)
	{
		GameObject Wall = Make("Wall", null, Position);
		Wall.transform.localScale = Size;
		Wall.AddComponent<BoxCollider>();
		return Wall;
	}

	/// <summary>
	/// Under Unity's rules, AddComponent on an active object runs that component's Awake at once,
	/// while Start waits until later. So PhotonView, MyCharController and PlayerItems exist during
	/// Player's Awake. The fields filled in below are in place by Start, but not during Awake.
	/// </summary>
	public static Player BuildPlayer(Vector3 Position)
	{
		GameObject Obj = Make("Player1", null, Position);
		Obj.AddComponent<PhotonView>();
		Obj.AddComponent<MyCharController>();
		Obj.AddComponent<PlayerItems>();
		Player _Player = Obj.AddComponent<Player>();

		_Player._Animation_Pivot = Make("AnimationPivot", Obj.transform).transform;
		// Both characters get a renderer, but only the first one, Bob's, becomes
		// _Animation_Renderer.
		foreach(string Character in new string[] { "Bob", "Igor" })
		{
			GameObject Char = Make(Character, _Player._Animation_Pivot);
			SkinnedMeshRenderer _Renderer = Char.AddComponent<SkinnedMeshRenderer>();
			// The "as Material" cast gives null when the load returns nothing or something other
			// than a Material.
			_Renderer.sharedMaterial = Resources.Load("Materials/PlayerSkins/Default") as Material;
			if(_Player._Animation_Renderer == null)
			{
				_Player._Animation_Renderer = _Renderer;
			}
		}

		_Player.PlayerName = AddText(Make("PlayerName", Obj.transform, new Vector3(0, 2, 0)));
		_Player.PlayerName.text = "Player1";
		_Player.ItemPickupParticles = Make("ItemPickupParticles", Obj.transform).AddComponent<ParticleSystem>();
		_Player.Audio_Hit = Make("Audio_Hit", Obj.transform).AddComponent<AudioSource>();
		_Player.Audio_HitB = Make("Audio_HitB", Obj.transform).AddComponent<AudioSource>();
		return _Player;
	}

	/// <summary>
	/// orthographicSize is half the view height, so 20 shows 40 units vertically, the same height
	/// as a room's LevelBounds.
	/// </summary>
	public static Cam BuildCamera(Vector3 Position)
	{
		GameObject Obj = Make("Camera", null, Position);
		Camera _Camera = Obj.AddComponent<Camera>();
		_Camera.orthographic = true;
		_Camera.orthographicSize = 20;
		Obj.AddComponent<MyRgbSplit>();
		return Obj.AddComponent<Cam>();
	}

	public static UnlockManager BuildUnlockManager()
	{
		UnlockManager _UnlockManager = Make("UnlockManager").AddComponent<UnlockManager>();
		_UnlockManager._Font = new Font();
		_UnlockManager.whitePixel = new Texture2D(1, 1);
		_UnlockManager.FadeTex = new Texture2D(1, 1);
		return _UnlockManager;
	}

	public static ChallengesManager BuildChallengesManager()
	{
		return Make("ChallengesManager").AddComponent<ChallengesManager>();
	}

	/// <summary>
	/// The three icons sit at x -1, 0 and 1 under a pivot 3 units up. Hub_Icon spins that pivot, so
	/// the icons turn together. Hub_Appearance is added after its parts exist and gets them through
	/// its fields.
	/// </summary>
	public static Hub_Appearance BuildAppearanceStation(Vector3 Position)
	{
		GameObject Obj = Make("Appearance", null, Position);
		Obj.AddComponent<PhotonView>();
		TextMesh Text = AddText(Obj);
		GameObject IconPivot = Make("IconPivot", Obj.transform, new Vector3(0, 3, 0));
		IconPivot.AddComponent<Hub_Icon>();
		List<Renderer> Icons = new List<Renderer>();
		for(int i = 0; i < 3; i++)
		{
			Icons.Add(AddQuad(Make("Icon" + i.ToString(), IconPivot.transform, new Vector3(i - 1, 0, 0))));
		}

		Hub_Appearance _Hub_Appearance = Obj.AddComponent<Hub_Appearance>();
		_Hub_Appearance._TextMesh = Text;
		_Hub_Appearance.IconPivot = IconPivot.transform;
		_Hub_Appearance.Icons_Renderer = Icons.ToArray();
		return _Hub_Appearance;
	}

	public static ChoosePerks BuildChoosePerks(Vector3 Position)
	{
		GameObject Obj = Make("ChoosePerks", null, Position);
		TextMesh Text = AddText(Obj);
		ChoosePerks _ChoosePerks = Obj.AddComponent<ChoosePerks>();
		_ChoosePerks._Text = Text;
		_ChoosePerks._BG = Make("BG", Obj.transform).transform;
		return _ChoosePerks;
	}

	public static HoverPack BuildHoverPack(Vector3 Position)
	{
		GameObject Obj = Make("HoverPack", null, Position);
		AddQuad(Make("Pack", Obj.transform));
		AddQuad(Make("Strap", Obj.transform));
		AddQuad(Make("Nozzle", Obj.transform));
		Make("Flame", Obj.transform).AddComponent<ParticleSystem>();
		return Obj.AddComponent<HoverPack>();
	}

	/// <summary>
	/// Packs the item's settings as strings for the spawned ItemNew. For example, ItemID 5 and Cost
	/// 10 give "ItemID:5", "Cost:10", followed by any extra Data strings. Needs New to have
	/// registered "ItemNew".
	/// </summary>
	public static GameObject SpawnItem(Vector3 Position, int ItemID, int Cost, params string[] Data)
	{
		List<object> InstantiationData = new List<object>();
		InstantiationData.Add("ItemID:" + ItemID.ToString());
		InstantiationData.Add("Cost:" + Cost.ToString());
		InstantiationData.AddRange(Data);
		return PhotonNetwork.Instantiate("ItemNew", Position, Quaternion.identity, 0, InstantiationData.ToArray());
	}

	/// <summary>
	/// Sends a one-key update through SetCustomProperties; other custom properties are left as they
	/// are. Needs a joined room.
	/// </summary>
	public static void SetRoomProperty(string Key, object Value)
	{
		ExitGames.Client.Photon.Hashtable Properties = new ExitGames.Client.Photon.Hashtable();
		Properties.Add(Key, Value);
		PhotonNetwork.room.SetCustomProperties(Properties);
	}

	/// <summary>
	/// Player properties are stored with the PhotonView's viewID as a prefix. For example, viewID
	/// 1001 and "Coins" read the key "1001Coins".
	/// </summary>
	public static object RoomProperty(Player _Player, string Key)
	{
		return PhotonNetwork.room.CustomProperties[_Player.GetComponent<PhotonView>().viewID.ToString() + Key];
	}

	/// <summary>
	/// Maps IDs to icon names for readable output. For example, {0, 5} gives "[HealingHeart, TNT]",
	/// and null or empty gives "[]". An ID outside the catalog throws.
	/// </summary>
	public static string ItemNames(short[] Items)
	{
		List<string> Names = new List<string>();
		if(Items != null)
		{
			foreach(short Item in Items)
			{
				Names.Add((string)ItemList.Items[Item]["Icon"]);
			}
		}
		return "[" + string.Join(", ", Names) + "]";
	}

	/// <summary>
	/// Narrows each ID to short and reuses the array overload, so both forms print the same way.
	/// </summary>
	public static string ItemNames(List<int> Items)
	{
		List<short> Shorts = new List<short>();
		foreach(int Item in Items)
		{
			Shorts.Add((short)Item);
		}
		return ItemNames(Shorts.ToArray());
	}

	/// <summary>
	/// First removes whole color spans whose 8-digit colour ends in alpha 00, text included.
	/// Singleline lets such a span cross newlines, and the lazy match stops at the first closing
	/// tag. Then it strips the size, color, b and i tags but keeps their text. For example,
	/// "&lt;size=40&gt;Axe&lt;/size&gt;&lt;color=#FFFFFF00&gt;x&lt;/color&gt;" becomes "Axe".
	/// </summary>
	public static string Visible(string RichText)
	{
		string Text = Regex.Replace(RichText, "<color=#[0-9A-Fa-f]{6}00>.*?</color>", string.Empty, RegexOptions.Singleline);
		return Regex.Replace(Text, "</?(size|color|b|i)(=[^>]*)?>", string.Empty);
	}

	/// <summary>
	/// Goes through GUI.Drawn in order, turns newlines into spaces, and drops empty and repeated
	/// texts, keeping each text's first position. The results are joined with " | ".
	/// </summary>
	public static string Labels()
	{
		List<string> Labels = new List<string>();
		foreach(string Label in GUI.Drawn)
		{
			string Text = Visible(Label).Replace("\n", " ");
			if(Text != string.Empty && !Labels.Contains(Text))
			{
				Labels.Add(Text);
			}
		}
		return string.Join(" | ", Labels);
	}

	/// <summary>
	/// Entries that compare equal to null, such as destroyed objects, are skipped.
	/// </summary>
	public static List<ChatMsg> ChatMessages()
	{
		List<ChatMsg> Messages = new List<ChatMsg>();
		foreach(GameObject Obj in LevelMaster.LocalLevelObjects)
		{
			if(Obj != null && Obj.GetComponent<ChatMsg>() != null)
			{
				Messages.Add(Obj.GetComponent<ChatMsg>());
			}
		}
		return Messages;
	}

	/// <summary>
	/// instantiationData is set before VillainAnim is added, so Type is already there for
	/// VillainAnim's first callback. The whole hierarchy is built afterwards and handed over
	/// through fields.
	/// </summary>
	public static VillainAnim BuildVillain(Vector3 Position, int Type)
	{
		GameObject Obj = Make("VillainAnim", null, Position);
		Obj.AddComponent<PhotonView>().instantiationData = new object[] { Type };
		VillainAnim _VillainAnim = Obj.AddComponent<VillainAnim>();
		_VillainAnim.StartColor = new Color(0.6f, 0.2f, 1);
		_VillainAnim.TextColor = Color.white;
		_VillainAnim.FaceMaterials = NewMaterials(4);
		_VillainAnim.HandsMaterials = NewMaterials(2);

		_VillainAnim.VillainPivot = Make("VillainPivot", Obj.transform).transform;
		_VillainAnim._Faces_Transform = Make("Faces", _VillainAnim.VillainPivot).transform;
		_VillainAnim._Faces_Transform.gameObject.AddComponent<Animation>();
		// Each face gets a child named "Mesh" that carries its SkinnedMeshRenderer.
		foreach(string Face in new string[] { "Neutral", "Laughing", "Disgust", "Smiling", "Crazy", "Angry" })
		{
			Make("Mesh", Make(Face, _VillainAnim._Faces_Transform).transform).AddComponent<SkinnedMeshRenderer>();
		}

		_VillainAnim._Hands_Transform = Make("Hands", _VillainAnim.VillainPivot).transform;
		_VillainAnim._Hands_Transform.gameObject.AddComponent<Animation>();
		_VillainAnim._LeftHand = Make("LeftHand", _VillainAnim._Hands_Transform, new Vector3(-8, 0, 0)).transform;
		_VillainAnim._LeftHandRenderer = _VillainAnim._LeftHand.gameObject.AddComponent<SkinnedMeshRenderer>();
		_VillainAnim._RightHand = Make("RightHand", _VillainAnim._Hands_Transform, new Vector3(8, 0, 0)).transform;
		_VillainAnim._RightHandRenderer = _VillainAnim._RightHand.gameObject.AddComponent<SkinnedMeshRenderer>();

		_VillainAnim.TextPivot = Make("TextPivot", Obj.transform, new Vector3(0, -9, 0)).transform;
		_VillainAnim._BlackFade = AddQuad(Make("BlackFade", Obj.transform));

		_VillainAnim.Audio_Appear = Make("Audio_Appear", Obj.transform).AddComponent<AudioSource>();
		_VillainAnim.Audio_Talk = Make("Audio_Talk", Obj.transform).AddComponent<AudioSource>();
		_VillainAnim.Audio_Kill0 = Make("Audio_Kill0", Obj.transform).AddComponent<AudioSource>();
		_VillainAnim.Audio_Kill1 = Make("Audio_Kill1", Obj.transform).AddComponent<AudioSource>();
		_VillainAnim.Audio_Laughing = Make("Audio_Laughing", Obj.transform).AddComponent<AudioSource>();
		_VillainAnim.Audio_Enter = Make("Audio_Enter", Obj.transform).AddComponent<AudioSource>();
		_VillainAnim.Audio_GetsInfected = Make("Audio_GetsInfected", Obj.transform).AddComponent<AudioSource>();
		_VillainAnim.Particles1 = Make("Particles1", Obj.transform).AddComponent<ParticleSystem>();
		_VillainAnim.InfectedParticles = Make("InfectedParticles", Obj.transform).AddComponent<ParticleSystem>();
		_VillainAnim.WaitingText = AddText(Make("WaitingText", Obj.transform));
		_VillainAnim.SkipText_Transform = Make("SkipText", Obj.transform).transform;
		return _VillainAnim;
	}

	/// <summary>
	/// A separate Villain-shader material per slot, so changing one face or hand material leaves
	/// the others as they are.
	/// </summary>
	static Material[] NewMaterials(int Count)
	{
		Material[] Materials = new Material[Count];
		for(int i = 0; i < Count; i++)
		{
			Materials[i] = new Material(Shader.Find("Villain"));
		}
		return Materials;
	}

	/// <summary>
	/// Name picks the component: the three names are distinct, so at most one component is added.
	/// Any other name gives an object with only a PhotonView.
	/// </summary>
	public static GameObject BuildBoss(string Name, Vector3 Position)
	{
		GameObject Obj = Make(Name, null, Position);
		Obj.AddComponent<PhotonView>();
		if(Name == "FinalGlitch_Form1")
		{
			Obj.AddComponent<FinalGlitch_Form1>();
		}
		if(Name == "FinalGlitch_Virus")
		{
			Obj.AddComponent<FinalGlitch_Virus>();
		}
		if(Name == "GlitchWorldInfection")
		{
			Obj.AddComponent<GlitchWorldInfection>();
		}
		return Obj;
	}

	/// <summary>
	/// Builds a child on the EnemyHitBox layer with a box of the given size. Its HitBox points back
	/// to the enemy's root and is marked as the main hitbox.
	/// </summary>
	static Transform AddHitBox(GameObject Enemy, Vector3 LocalPosition, Vector3 Size)
	{
		GameObject Obj = Make("HitBox", Enemy.transform, LocalPosition, "EnemyHitBox");
		Obj.AddComponent<BoxCollider>().size = Size;
		HitBox _HitBox = Obj.AddComponent<HitBox>();
		_HitBox.Enemy = Enemy.transform;
		_HitBox.Hitbox_Main = true;
		return Obj.transform;
	}

	public static Copter BuildCopter(Vector3 Position)
	{
		GameObject Obj = Make("Copter", null, Position, "Enemy");
		Obj.AddComponent<PhotonView>();
		Obj.AddComponent<MyCharController>();
		Obj.AddComponent<SphereCollider>();
		Copter _Copter = Obj.AddComponent<Copter>();
		_Copter._Animation = Obj.AddComponent<Animation>();
		_Copter._Renderer = AddQuad(Make("Body", Obj.transform));
		// Only this body is tinted, because AddQuad made this material for it alone.
		_Copter._Renderer.sharedMaterial.color = new Color(0.9f, 0.3f, 0.2f);
		_Copter.AttackPivot = Make("AttackPivot", Obj.transform, new Vector3(0, -1, 0)).transform;
		_Copter.Audio_Attack = Make("Audio_Attack", Obj.transform).AddComponent<AudioSource>();
		AddHitBox(Obj, Vector3.zero, new Vector3(2, 2, 2));
		return _Copter;
	}

	public static HidingDude BuildHidingDude(Vector3 Position)
	{
		GameObject Obj = Make("HidingDude", null, Position, "Enemy");
		Obj.AddComponent<PhotonView>();
		HidingDude _HidingDude = Obj.AddComponent<HidingDude>();
		_HidingDude._Animation = Obj.AddComponent<Animation>();
		_HidingDude._Renderer = AddQuad(Make("Body", Obj.transform));
		_HidingDude._Renderer.sharedMaterial.color = new Color(0.2f, 0.8f, 0.3f);
		_HidingDude.AttackPivot = Make("AttackPivot", Obj.transform, new Vector3(0, 1, 0)).transform;
		// The attack pivot gets a quad of its own, separate from the body.
		AddQuad(_HidingDude.AttackPivot.gameObject);
		_HidingDude.Audio_Attack = Make("Audio_Attack", Obj.transform).AddComponent<AudioSource>();
		AddHitBox(Obj, new Vector3(0, 1, 0), new Vector3(2, 2, 2));
		return _HidingDude;
	}

	public static HomingMissile1 BuildHomingMissile1(string Name, Vector3 Position)
	{
		GameObject Obj = Make(Name, null, Position);
		HomingMissile1 _HomingMissile1 = Obj.AddComponent<HomingMissile1>();
		_HomingMissile1.isMine = true;
		_HomingMissile1._Color = new Color(0.2f, 0.6f, 1);
		_HomingMissile1._Renderer = AddQuad(Make("Model", Obj.transform));
		_HomingMissile1._ParticleTrail = Make("ParticleTrail", Obj.transform).AddComponent<ParticleSystem>();
		// Registered in PlayerItems.HomingMissile_List, which Scene.New clears.
		PlayerItems.HomingMissile_List.Add(Obj);
		return _HomingMissile1;
	}

	public static NewHomingMissile BuildNewHomingMissile(Vector3 Position, float Speed)
	{
		GameObject Obj = Make("NewHomingMissile", null, Position);
		NewHomingMissile _NewHomingMissile = Obj.AddComponent<NewHomingMissile>();
		_NewHomingMissile._Color = new Color(1, 0.5f, 0);
		_NewHomingMissile._Speed = Speed;

		GameObject Model = Make("Model", Obj.transform);
		Renderer ModelRenderer = AddQuad(Model);
		GameObject Trail = Make("Trail", Model.transform);
		TrailRenderer _TrailRenderer = Trail.AddComponent<TrailRenderer>();
		_TrailRenderer.sharedMaterial = new Material(Shader.Find("Trail"));
		_TrailRenderer.time = 1;
		Trail.AddComponent<HomingMissileTrail>();

		// HomingMissile2 goes on the Model child, next to the renderer and the trail it is handed.
		// The trail lasts 1 second.
		HomingMissile2 _HomingMissile2 = Model.AddComponent<HomingMissile2>();
		_HomingMissile2._Renderer = ModelRenderer;
		_HomingMissile2._TrailRenderer = _TrailRenderer;
		return _NewHomingMissile;
	}

	public static ClusterBomb BuildClusterBomb(string Name, Vector3 Position, int PlayerID, float Damage)
	{
		GameObject Obj = Make(Name, null, Position);
		ClusterBomb _ClusterBomb = Obj.AddComponent<ClusterBomb>();
		_ClusterBomb._Renderer = AddQuad(Make("Model", Obj.transform));
		_ClusterBomb.CollSphere = Make("CollSphere", Obj.transform).transform;
		_ClusterBomb.PlayerID = PlayerID;
		_ClusterBomb.isMine = true;
		_ClusterBomb.Damage = Damage;
		_ClusterBomb.HSV_Value = 0.3f;
		// Listed in LevelMaster.LevelObjects, which Scene.New clears.
		LevelMaster.LevelObjects.Add(Obj);
		return _ClusterBomb;
	}

	public static CoinDropText BuildCoinDropText(Transform Parent)
	{
		GameObject Obj = Make("CoinDropText", Parent, new Vector3(0, 3, 0));
		AddText(Obj);
		return Obj.AddComponent<CoinDropText>();
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects by default, so the inactive prefab templates
	/// are not included.
	/// </summary>
	public static T[] Find<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>();
	}
}
