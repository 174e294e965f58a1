// The host's part: starts a scene built by Scene, runs its frames on the engine stand-in and prints what the game shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Program
{
	const string Usage = @"usage: dotnet run --project example -- SCENE [ARGS]
  hub KEY...                  the hub's appearance menu; KEY: UpArrow, DownArrow, LeftArrow, RightArrow, Return
  progress ROOMS              EXP for ROOMS rooms cleared, level-ups and unlock popups
  shop COINS COST...          a world 1 shop with one item per COST, bought by a player with COINS coins
  challenge EVENT [time=SECONDS] [name=LEVELNAME] [STATE=N ...]
                              a cleared world 1 room with that event and the run's facts; the challenges it unlocks
  villain WORLD [TYPE]        the villain cutscene of WORLD (1-6), TYPE 0-6
  enemies DISTANCE            a Copter and a HidingDude, a player DISTANCE units away, missiles and a cluster bomb
  chat TEXT [COINS]           a chat bubble above a player; with COINS, the coin drop text";

	/// <summary>
	/// Picks a scenario from the first argument and the argument count. Branches check only the
	/// count, so a non-numeric argument surfaces as a FormatException from int.Parse or
	/// float.Parse, and the catch turns that into the usage text and exit code 2. For example,
	/// "villain 7" parses, but Villain throws FormatException itself, with the same result.
	/// </summary>
	public static int Main(string[] Args)
	{
		// Invariant culture makes float.Parse expect a dot as the decimal mark and makes printed
		// floats use dots, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// From here on, each Console.WriteLine(string) goes through CollapsedConsole, which folds
		// runs of identical lines into one count line.
		Console.SetOut(new CollapsedConsole(Console.Out));
		try
		{
			// The hub scenario needs at least one key, and every argument after the scene name is
			// a key.
			if(Args.Length >= 2 && Args[0] == "hub")
			{
				Hub(Args[1..]);
			}
			else if(Args.Length == 2 && Args[0] == "progress")
			{
				Progress(int.Parse(Args[1]));
			}
			else if(Args.Length >= 3 && Args[0] == "shop")
			{
				Shop(int.Parse(Args[1]), Array.ConvertAll(Args[2..], int.Parse));
			}
			else if(Args.Length >= 2 && Args[0] == "challenge")
			{
				// With only the event given, Args[2..] is empty and the room gets no facts.
				Challenge(Args[1], Args[2..]);
			}
			else if((Args.Length == 2 || Args.Length == 3) && Args[0] == "villain")
			{
				// Without a TYPE argument the villain type is 0.
				Villain(int.Parse(Args[1]), Args.Length == 3 ? int.Parse(Args[2]) : 0);
			}
			else if(Args.Length == 2 && Args[0] == "enemies")
			{
				Enemies(float.Parse(Args[1]));
			}
			else if((Args.Length == 2 || Args.Length == 3) && Args[0] == "chat")
			{
				// The value -1 means no COINS were given. Chat tests Coins >= 0, so an explicit
				// negative count also skips the coin drop text.
				Chat(Args[1], Args.Length == 3 ? int.Parse(Args[2]) : -1);
			}
			else
			{
				Console.WriteLine(Usage);
				return 2;
			}
		}
		catch(FormatException)
		{
			Console.WriteLine(Usage);
			return 2;
		}
		// Flush makes CollapsedConsole print any pending "more times" line before the process
		// exits.
		Console.Out.Flush();
		return 0;
	}

	/// <summary>
	/// Every key is parsed before anything is built, so one bad name aborts with the usage text.
	/// After each press the player's colour value, skin material name and whether
	/// MainNetwork.DoCustomize is set are printed along with the menu text.
	/// </summary>
	static void Hub(string[] Keys)
	{
		List<KeyCode> KeyCodes = new List<KeyCode>();
		foreach(string Key in Keys)
		{
			KeyCode Code;
			// Enum.TryParse is case-sensitive and also accepts numeric strings and names of any
			// KeyCode member, so only text matching no member and no number fails.
			if(!Enum.TryParse(Key, out Code))
			{
				throw new FormatException();
			}
			KeyCodes.Add(Code);
		}

		Scene.New(0);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(0, "Hub");
		Hub_Appearance Station = Scene.BuildAppearanceStation(new Vector3(0, 2, 0));
		Player _Player = Scene.BuildPlayer(new Vector3(1, 2, 0));
		Scene.BuildCamera(new Vector3(0, 5, -30));
		ChoosePerks Perks = Scene.BuildChoosePerks(new Vector3(10, 4, 0));
		HoverPack Pack = Scene.BuildHoverPack(new Vector3(-10, 4, 0));

		// The first menu text is read only after this two-second run, so it shows the state after
		// the scene has run, not as freshly built.
		PlayerLoop.Run(2);
		Console.WriteLine("Appearance menu (player standing by it):");
		Console.WriteLine(Lines(Station._TextMesh.text));

		foreach(KeyCode Key in KeyCodes)
		{
			Input.Press(Key);
			// Each press gets 0.3 s of running before the player and menu are read.
			PlayerLoop.Run(0.3f);
			Console.WriteLine("--- after " + Key + ": color " + _Player._HSV_Value + ", skin " + _Player._Animation_Renderer.sharedMaterial.name + ", menu " + (MainNetwork.DoCustomize != null ? "open" : "closed"));
			Console.WriteLine(Lines(Station._TextMesh.text));
		}

		Console.WriteLine("--- ChoosePerks panel:");
		Console.WriteLine(Lines(Perks._Text.text));
		// Only direct children of the pack are visited. Children with a ParticleSystem are skipped
		// before their renderer's shared material is compared with the one Pack._Material.
		List<string> Shared = new List<string>();
		foreach(Transform Child in Pack.transform)
		{
			if(Child.GetComponent<ParticleSystem>() == null && Child.GetComponent<Renderer>().sharedMaterial == Pack._Material)
			{
				Shared.Add(Child.name);
			}
		}
		Console.WriteLine("HoverPack children sharing one material: " + string.Join(", ", Shared));
	}

	/// <summary>
	/// Scene.Visible runs first, then the text is split on newlines with empty lines dropped and
	/// joined with " | ", so "A\n\nB" prints as "A | B".
	/// </summary>
	static string Lines(string RichText)
	{
		return string.Join(" | ", Scene.Visible(RichText).Split('\n', StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>
	/// RoomsCleared is set directly, and RunPopups keeps stepping while the unlock manager still
	/// has progress to spend or RoomsCleared is above 0, capped at 600 s.
	/// </summary>
	static void Progress(int Rooms)
	{
		Scene.New(0);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(0, "Hub");
		UnlockManager _UnlockManager = Scene.BuildUnlockManager();
		PlayerLoop.Step();
		Console.WriteLine("Save before: Progress " + ES3.Load<int>("Progress", MainNetwork._ES3Settings) + ", ProgressLevel " + ES3.Load<int>("ProgressLevel", MainNetwork._ES3Settings));

		MainNetwork.RoomsCleared = Rooms;
		// The printed EXP is only computed here for display, at 9 per room, so 5 rooms shows EXP
		// 45.
		Console.WriteLine("Rooms cleared: " + Rooms + " (EXP " + Rooms * 9 + ")");
		RunPopups(() => _UnlockManager.ProgressToSpend > 0 || MainNetwork.RoomsCleared > 0, 600);

		Console.WriteLine("Save: Progress " + ES3.Load<int>("Progress", MainNetwork._ES3Settings) + ", ProgressLevel " + ES3.Load<int>("ProgressLevel", MainNetwork._ES3Settings));
		Console.WriteLine("Unlocked items: " + Scene.ItemNames(ItemList.Load_UnlockedItems()));
	}

	/// <summary>
	/// A popup is printed once, in its last state, when the title changes. The title is the part of
	/// Scene.Labels() before the first " | ", and the previous full text is printed when a new
	/// title appears or the labels go empty. The loop ends after one continuous second with empty
	/// labels, no queued unlocks and Busy() false, or after MaxSeconds. A popup still on screen at
	/// that cap is not printed.
	/// </summary>
	static void RunPopups(Func<bool> Busy, float MaxSeconds)
	{
		string Last = string.Empty;
		float Quiet = 0;
		float Start = Time.time;
		while(Time.time - Start < MaxSeconds && Quiet < 1)
		{
			PlayerLoop.Step();
			string Now = Scene.Labels();
			string Title = Now.Split(" | ")[0];
			if(Title != Last.Split(" | ")[0] && Last != string.Empty)
			{
				Console.WriteLine("popup: " + Last);
			}
			Last = Now;
			// Any frame that is not quiet resets the counter to 0, so the one second of
			// Time.deltaTime has to be unbroken.
			Quiet = (Now == string.Empty && UnlockManager.NewUnlocks.Count == 0 && !Busy()) ? Quiet + Time.deltaTime : 0;
		}
	}

	/// <summary>
	/// The player's coins are set through a room property. The player is then held beside each item
	/// in turn, and each attempt reports whether the item was taken, the coins and item list left,
	/// and the chat messages showing.
	/// </summary>
	static void Shop(int Coins, int[] Costs)
	{
		Scene.New(1);
		Scene.BuildMainNetwork();
		LevelSettings Room = Scene.BuildRoom(100, "Shop");
		Room.IsSpecialRoom = true;
		Scene.Make("ShopOwner", null, new Vector3(0, 4, 100)).AddComponent<ShopOwner>();
		Scene.BuildChallengesManager();
		Scene.BuildUnlockManager();
		Player _Player = Scene.BuildPlayer(new Vector3(-40, 1, 100));
		PlayerLoop.Step();
		// The key is the view ID followed by "Coins", so view 1001 gives "1001Coins".
		Scene.SetRoomProperty(_Player.GetComponent<PhotonView>().viewID.ToString() + "Coins", Coins);
		Console.WriteLine("Player coins: " + Coins);

		List<int> Unlocked = ItemList.Load_UnlockedItems();
		List<GameObject> Items = new List<GameObject>();
		for(int i = 0; i < Costs.Length; i++)
		{
			// Item IDs cycle through the saved unlocked items, so with 3 unlocked a fourth cost
			// reuses the first ID. At least one unlocked item is needed, since i % 0 throws
			// DivideByZeroException.
			int ItemID = Unlocked[i % Unlocked.Count];
			// Items stand 15 units apart from x = -30, so the third sits at x = 0.
			Items.Add(Scene.SpawnItem(new Vector3(-30 + i * 15, 9.5f, 100), ItemID, Costs[i]));
			Console.WriteLine("Shop item " + (i + 1) + ": " + ItemList.Items[ItemID]["Icon"] + " for " + Costs[i] + " coins");
		}
		PlayerLoop.Run(3.5f);

		for(int i = 0; i < Items.Count; i++)
		{
			GameObject Item = Items[i];
			float Start = Time.time;
			// The player is placed 1.5 units left of the item on every step until the item reads
			// as null, which the report calls taken, or 6 s pass.
			while(Item != null && Time.time - Start < 6)
			{
				_Player.transform.position = Item.transform.position + Vector3.left * 1.5f;
				PlayerLoop.Step();
			}
			PlayerLoop.Run(0.5f);
			List<string> Messages = new List<string>();
			foreach(ChatMsg Message in Scene.ChatMessages())
			{
				Messages.Add(Scene.Visible(Message.GetComponent<TextMesh>().text));
			}
			Console.WriteLine("--- item " + (i + 1) + (Item == null ? " taken" : " not taken") + ": coins " + Scene.RoomProperty(_Player, "Coins") + ", items " + Scene.ItemNames((short[])Scene.RoomProperty(_Player, "ItemList")) + ", chat [" + string.Join(", ", Messages) + "]");
			// The player goes back to the start before the next item, so each purchase is tried
			// from the same spot after a 3 s pause.
			_Player.transform.position = new Vector3(-40, 1, 100);
			PlayerLoop.Run(3);
		}

		// Busy is always false here, so only labels and queued unlocks keep the loop running, for
		// at most 120 s.
		RunPopups(() => false, 120);
		Console.WriteLine("Save: ChallengesDone_V2 [" + string.Join(", ", ES3.Load("ChallengesDone_V2", new List<string>(), MainNetwork._ES3Settings)) + "]");
		Console.WriteLine("Save: unlocked items " + Scene.ItemNames(ItemList.Load_UnlockedItems()));
	}

	/// <summary>
	/// Builds a world 1 room named by the event, applies each KEY=VALUE fact to the room or to
	/// ChallengesManager, then lets popups run before printing the saved challenges, items and
	/// characters.
	/// </summary>
	static void Challenge(string Event, string[] Facts)
	{
		Scene.New(1);
		Scene.BuildMainNetwork();
		LevelSettings Room = Scene.BuildRoom(100, Event);
		Scene.BuildChallengesManager();
		Scene.BuildUnlockManager();
		Scene.BuildPlayer(new Vector3(0, 1, 100));

		foreach(string Fact in Facts)
		{
			// The split is on every '=', so a value containing '=' gives more than two parts and
			// is rejected just like a fact with no '='.
			string[] Pair = Fact.Split('=');
			if(Pair.Length != 2)
			{
				throw new FormatException();
			}
			// "time" sets RoomTimer and marks both start and end time as set. "name" replaces
			// Level_Name. Any other key needs an int value, so a fact "A=3" calls AddState("A",
			// 3).
			if(Pair[0] == "time")
			{
				Room.RoomTimer = float.Parse(Pair[1]);
				Room.StartTimeSet = true;
				Room.EndTimeSet = true;
			}
			else if(Pair[0] == "name")
			{
				Room.Level_Name = Pair[1];
			}
			else
			{
				ChallengesManager.AddState(Pair[0], int.Parse(Pair[1]));
			}
		}

		Console.WriteLine("Room: event " + Event + ", level " + Room.Level_Name + ", cleared, time " + Room.RoomTimer);
		RunPopups(() => false, 120);
		Console.WriteLine("Save: ChallengesDone_V2 [" + string.Join(", ", ES3.Load("ChallengesDone_V2", new List<string>(), MainNetwork._ES3Settings)) + "]");
		Console.WriteLine("Save: unlocked items " + Scene.ItemNames(ItemList.Load_UnlockedItems()));
		Console.WriteLine("Save: UnlockedChars_V2 [" + string.Join(", ", ES3.Load("UnlockedChars_V2", new List<string>(), MainNetwork._ES3Settings)) + "]");
	}

	/// <summary>
	/// Range errors are raised as FormatException so Main prints the usage. The room gets entities
	/// named left and right at x -30 and 30. The loop runs until the villain reads null or the
	/// player's health is 0 or below, then 6 more seconds with no queued unlocks or labels, or
	/// until Time.time reaches 200.
	/// </summary>
	static void Villain(int World, int Type)
	{
		if(World < 1 || World > 6 || Type < 0 || Type > 6)
		{
			throw new FormatException();
		}

		Scene.New(World);
		Scene.BuildMainNetwork();
		LevelSettings Room = Scene.BuildRoom(100, "Villain");
		Room._LevelData._Entities.Add(new MyFunctions.Entity { type = "left", pos = new Vector3(-30, 0, 0) });
		Room._LevelData._Entities.Add(new MyFunctions.Entity { type = "right", pos = new Vector3(30, 0, 0) });
		Scene.BuildUnlockManager();
		Player _Player = Scene.BuildPlayer(new Vector3(0, 1, 100));
		Scene.BuildCamera(new Vector3(0, 4, 70));
		// Types 1 and 2 both use FinalGlitch_Form1, type 3 uses FinalGlitch_Virus and type 5 uses
		// GlitchWorldInfection. Types 0, 4 and 6 get no boss.
		if(Type == 1 || Type == 2)
		{
			Scene.BuildBoss("FinalGlitch_Form1", new Vector3(0, 10, 100));
		}
		if(Type == 3)
		{
			Scene.BuildBoss("FinalGlitch_Virus", new Vector3(0, 10, 100));
		}
		if(Type == 5)
		{
			Scene.BuildBoss("GlitchWorldInfection", new Vector3(0, 10, 100));
		}
		VillainAnim Villain = Scene.BuildVillain(new Vector3(0, 20, 100), Type);

		ChatMsg Shown = null;
		bool ZoneShown = false;
		string Popup = string.Empty;
		float DoneTime = -1;
		// The 200 limit is compared with Time.time itself, not with a start time.
		while(Time.time < 200)
		{
			PlayerLoop.Step();
			foreach(ChatMsg Message in Scene.ChatMessages())
			{
				// Only the latest printed message is remembered. A message is printed on the first
				// step it reports IsShowingFullText and not again while it stays the latest.
				if(Message != Shown && Message.IsShowingFullText)
				{
					Shown = Message;
					Console.WriteLine("Villain: " + Scene.Visible(Message.GetComponent<TextMesh>().text).Replace("\n", " "));
				}
			}
			// This prints at most once, since ZoneShown never returns to false.
			if(MainNetwork._ZoneUnlockMsg.activeSelf && MainNetwork._ZoneUnlockMsg.GetComponent<TextMesh>().text != string.Empty && !ZoneShown)
			{
				ZoneShown = true;
				Console.WriteLine("Shown: " + MainNetwork._ZoneUnlockMsg.GetComponent<TextMesh>().text);
			}
			string Labels = Scene.Labels();
			// Unlike RunPopups, every change of the whole label text is printed, including
			// intermediate states of one popup.
			if(Labels != Popup && Labels != string.Empty)
			{
				Console.WriteLine("popup: " + Labels);
			}
			Popup = Labels;
			// DoneTime keeps the first step at which the end condition held and is never reset.
			if(DoneTime < 0 && (Villain == null || _Player._PlayerStats.Health <= 0))
			{
				DoneTime = Time.time;
			}
			// The loop needs more than 6 s past DoneTime and also no pending unlocks or labels, so
			// trailing popups are printed before it stops.
			if(DoneTime >= 0 && Time.time - DoneTime > 6 && UnlockManager.NewUnlocks.Count == 0 && Scene.Labels() == string.Empty)
			{
				break;
			}
		}

		// Mathf.Round prints whole seconds, so 37.6 shows as 38.
		Console.WriteLine("Villain " + (Villain == null ? "gone" : "stays") + " after " + Mathf.Round(Time.time) + " s");
		Console.WriteLine("Achievements: [" + string.Join(", ", SteamManager.Achievements) + "]");
		Console.WriteLine("Save: UnlockedMaxWorld " + ES3.Load<int>("UnlockedMaxWorld", 1, MainNetwork._ES3Settings) + ", UnlockedChars_V2 [" + string.Join(", ", ES3.Load("UnlockedChars_V2", new List<string>(), MainNetwork._ES3Settings)) + "], WinStreak " + ES3.Load<int>("WinStreak", 0, MainNetwork._ES3Settings));
		Console.WriteLine("Player health: " + _Player._PlayerStats.Health);
	}

	/// <summary>
	/// Places the Copter at x 15 and the HidingDude at x 19.5, just left of a wall at x 21.
	/// Projectiles are watched for 180 steps, then a homing missile, a new homing missile and a
	/// cluster bomb are fired and 360 more steps are watched for explosions, HP changes and the new
	/// missile's trail.
	/// </summary>
	static void Enemies(float Distance)
	{
		Scene.New(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room").EnemyCount = 2;
		Scene.BuildWall(new Vector3(21, 10, 100), new Vector3(2, 20, 10));
		Copter _Copter = Scene.BuildCopter(new Vector3(15, 8, 100));
		HidingDude _HidingDude = Scene.BuildHidingDude(new Vector3(19.5f, 5, 100));
		// Distance 10 puts the player at x 5, 10 units left of the Copter. A negative Distance
		// puts the player to its right.
		Player _Player = Scene.BuildPlayer(new Vector3(15 - Distance, 1, 100));
		PlayerLoop.Step();
		EnemyVars CopterVars = _Copter.GetComponent<EnemyVars>();
		EnemyVars DudeVars = _HidingDude.GetComponent<EnemyVars>();
		Console.WriteLine("Copter at " + _Copter.transform.position + ", HidingDude on the wall at " + _HidingDude.transform.position + ", player at " + _Player.transform.position);

		// HashSet.Add returns false for a projectile already seen, so each one is printed only on
		// its first step. Ended projectiles stay in the set, so Seen.Count is the running total
		// fired.
		HashSet<NewProjectile> Seen = new HashSet<NewProjectile>();
		for(int Frame = 0; Frame < 180; Frame++)
		{
			PlayerLoop.Step();
			foreach(NewProjectile Projectile in Scene.Find<NewProjectile>())
			{
				if(Seen.Add(Projectile))
				{
					Console.WriteLine(Mathf.Round(Time.time * 100) / 100 + " s: projectile fired at " + Projectile.transform.position + " towards " + Projectile.Dir);
				}
			}
			// A summary is printed on steps 59, 119 and 179.
			if(Frame % 60 == 59)
			{
				Console.WriteLine(Mathf.Round(Time.time) + " s: " + Seen.Count + " projectiles fired; player health " + _Player._PlayerStats.Health + ", Copter HP " + CopterVars.HP + ", HidingDude HP " + DudeVars.HP);
			}
		}

		HomingMissile1 Missile = Scene.BuildHomingMissile1("HomingMissile_1", _Player.transform.position + Vector3.up * 2);
		NewHomingMissile Homing = Scene.BuildNewHomingMissile(_Player.transform.position + Vector3.up * 4, 1.5f);
		TrailRenderer Trail = Homing.GetComponentInChildren<TrailRenderer>();
		ClusterBomb Bomb = Scene.BuildClusterBomb("ClusterBomb_1", _HidingDude.transform.position + Vector3.up * 5 + Vector3.left * 1.5f, _Player.GetComponent<PhotonView>().viewID, 20);
		Console.WriteLine("Fired: a homing missile, a new homing missile and a cluster bomb above the HidingDude");

		bool TargetShown = false;
		bool TrailDetached = false;
		// These are ReportHP's starting values, and each step's return value becomes the next
		// comparison.
		float CopterHP = CopterVars.HP;
		float DudeHP = DudeVars.HP;
		HashSet<Missile_Explosion> Explosions = new HashSet<Missile_Explosion>();
		for(int Frame = 0; Frame < 360; Frame++)
		{
			PlayerLoop.Step();
			// The target is printed once, on the first step the missile has one.
			if(!TargetShown && Missile != null && Missile.Target != null)
			{
				TargetShown = true;
				Console.WriteLine("Homing missile target: " + Missile.Target.GetComponent<HitBox>().Enemy.name);
			}
			foreach(Missile_Explosion Explosion in Scene.Find<Missile_Explosion>())
			{
				if(Explosions.Add(Explosion))
				{
					Console.WriteLine(Mathf.Round(Time.time * 100) / 100 + " s: explosion at " + Explosion.transform.position + " size " + Explosion.ExploSize);
				}
			}
			CopterHP = ReportHP("Copter", CopterVars, CopterHP);
			DudeHP = ReportHP("HidingDude", DudeVars, DudeHP);
			// TrailDetached is set when the new missile reads null while its trail still exists,
			// and cleared when the trail reads null too, so each message prints once.
			if(Homing == null && Trail != null && !TrailDetached)
			{
				TrailDetached = true;
				Console.WriteLine("New homing missile ended; its trail fades from time " + Trail.time);
			}
			if(TrailDetached && Trail == null)
			{
				TrailDetached = false;
				Console.WriteLine("Trail faded out and ended");
			}
		}
		Console.WriteLine("Cluster bomb " + (Bomb == null ? "exploded" : "still flying") + "; homing missile " + (Missile == null ? "ended" : "still flying"));
		Console.WriteLine("PlayerPrefs Kill1000Challenge " + PlayerPrefs.GetInt("Kill1000Challenge", 1000) + ", room EnemyCount " + MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount);
	}

	/// <summary>
	/// Returns the HP to compare against on the next step. Once it has returned 0 or less it keeps
	/// returning that and prints nothing more. A null Vars prints "died" and returns 0. Otherwise a
	/// change prints the old and new value, such as "HP 10 -&gt; 7".
	/// </summary>
	static float ReportHP(string Name, EnemyVars Vars, float LastHP)
	{
		if(LastHP <= 0)
		{
			return LastHP;
		}
		if(Vars == null)
		{
			Console.WriteLine(Mathf.Round(Time.time * 100) / 100 + " s: " + Name + " died");
			return 0;
		}
		if(Vars.HP != LastHP)
		{
			Console.WriteLine(Mathf.Round(Time.time * 100) / 100 + " s: " + Name + " hit, HP " + LastHP + " -> " + Vars.HP);
		}
		return Vars.HP;
	}

	/// <summary>
	/// Sends SendMsg to all through the main PhotonView with the player's view ID, the text, a
	/// PushUp of 0 and IsNpcMsg false. The first bubble is then followed, printing each change of
	/// its state and visible text.
	/// </summary>
	static void Chat(string Text, int Coins)
	{
		Scene.New(1);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room");
		Player _Player = Scene.BuildPlayer(new Vector3(0, 1, 100));
		CoinDropText Drop = Coins >= 0 ? Scene.BuildCoinDropText(_Player.transform) : null;
		PlayerLoop.Step();

		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, _Player.GetComponent<PhotonView>().viewID, Text, 0f, false);
		PlayerLoop.Step();
		// After one step the bubble has to exist, since indexing an empty result throws.
		ChatMsg Message = Scene.ChatMessages()[0];
		string Last = null;
		// There is no time limit here, because the loop ends only when the message reads null.
		while(Message != null)
		{
			string Now = "state " + Message.state + ": " + Scene.Visible(Message.GetComponent<TextMesh>().text).Replace("\n", " / ");
			if(Now != Last)
			{
				Console.WriteLine(Mathf.Round(Time.time * 100) / 100 + " s " + Now);
				Last = Now;
			}
			PlayerLoop.Step();
		}
		Console.WriteLine(Mathf.Round(Time.time * 100) / 100 + " s chat bubble ended");

		// Drop was built only when Coins >= 0. Its text is printed on each change until the object
		// deactivates, with no time limit.
		if(Drop != null)
		{
			Drop.Coins = Coins;
			Drop.StartTime = Time.time;
			Drop.gameObject.SetActive(true);
			Last = null;
			while(Drop.gameObject.activeSelf)
			{
				PlayerLoop.Step();
				string Now = Drop.GetComponent<TextMesh>().text.Replace("\n", " ");
				if(Now != Last)
				{
					Console.WriteLine(Mathf.Round(Time.time * 100) / 100 + " s " + Now);
					Last = Now;
				}
			}
			Console.WriteLine("Coin drop text hidden");
		}
	}
}

/// <summary>
/// Passes lines through to the wrapped writer, except that a line equal to the previous one only
/// increments Repeats. The count is printed as one line when a different line or null arrives. All
/// of Program's output uses WriteLine(string).
/// </summary>
class CollapsedConsole : TextWriter
{
	readonly TextWriter Out;
	string Last;
	int Repeats;

	public CollapsedConsole(TextWriter _Out)
	{
		Out = _Out;
	}

	public override Encoding Encoding
	{
		get { return Out.Encoding; }
	}

	/// <summary>
	/// For example, A, A, A, B prints A, then "  (the line above 2 more times)", then B.
	/// </summary>
	public override void WriteLine(string Line)
	{
		if(Line == Last)
		{
			Repeats++;
			return;
		}
		if(Repeats > 0)
		{
			Out.WriteLine("  (the line above " + Repeats + " more times)");
		}
		if(Line != null)
		{
			Out.WriteLine(Line);
		}
		Last = Line;
		Repeats = 0;
	}

	public override void Flush()
	{
		// A null line prints any pending count but no text, and it sets Last to null, so the next
		// real line is never counted as a repeat.
		WriteLine((string)null);
		Out.Flush();
	}
}
