/*
 * Runs end-to-end gameplay checks that build a small scene, drive the frame loop with
 * PlayerLoop.Step or Run, and assert on ES3 saves, room properties, labels and component state.
 * Begin sets up the level, network, room and player, keeping the room in a field so tests can
 * change its settings before the first step; the room sits at 0 for level 0 and at 100 otherwise.
 * Sync pushes one component's state through its private OnPhotonSerializeView into a writing
 * stream, then replays those bytes into another instance, so replication is tested without a
 * second client.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameplayTests : GameTest
{
	LevelSettings Room;

	Player Begin(int LevelIndex, string Event, Vector3 PlayerPosition)
	{
		NewScene(LevelIndex);
		Scene.BuildMainNetwork();
		Room = Scene.BuildRoom(LevelIndex == 0 ? 0 : 100, Event);
		return Scene.BuildPlayer(PlayerPosition);
	}

	static int ViewID(Component Obj)
	{
		return Obj.GetComponent<PhotonView>().viewID;
	}

	/// <summary>
	/// Reads a private instance field by name; GetField returns null for an unknown name, so a typo
	/// fails here with a NullReferenceException.
	/// </summary>
	static object Field(object Obj, string Name)
	{
		return Obj.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Obj);
	}

	/// <summary>
	/// The method is looked up on From's type and invoked on both objects, so To must be the same
	/// type or Invoke throws; the read must consume values in the same order they were written.
	/// </summary>
	static void Sync(MonoBehaviour From, MonoBehaviour To)
	{
		MethodInfo Method = From.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.NonPublic | BindingFlags.Instance);
		PhotonStream Written = new PhotonStream(true, null);
		Method.Invoke(From, new object[] { Written, new PhotonMessageInfo() });
		Method.Invoke(To, new object[] { new PhotonStream(false, Written.ToArray()), new PhotonMessageInfo() });
	}

	[Fact]
	public void ChallengeUnlocksOnceAndGivesItsReward()
	{
		Begin(1, "Boss", new Vector3(0, 1, 100));
		// Set before any step, so the room carries this name from the first frame the challenge
		// code sees.
		Room.Level_Name = "BuffDude";
		Scene.BuildChallengesManager();
		Scene.BuildUnlockManager();

		bool PopupShown = false;
		// 720 steps; the popup flag is latched with || because the label may already be gone when
		// the loop ends.
		for(int Frame = 0; Frame < 60 * 12; Frame++)
		{
			PlayerLoop.Step();
			PopupShown = PopupShown || Scene.Labels().Contains("Challenge accomplished! 'Boxing Champ'");
		}

		Assert.Equal(new List<string> { "Boxing Champ" }, ES3.Load("ChallengesDone_V2", new List<string>(), MainNetwork._ES3Settings));
		Assert.Contains(ItemList.ItemNameToID("TNT"), ItemList.Load_UnlockedItems());
		Assert.True(PopupShown);
		// An empty queue shows the queued reward was consumed.
		Assert.Empty(UnlockManager.NewUnlocks);
	}

	[Fact]
	public void RoomsClearedGiveExpAndALevelUpItem()
	{
		NewScene(0);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(0, "Hub");
		Scene.BuildUnlockManager();
		PlayerLoop.Step();
		// Copied so the items unlocked by the exp can be told apart from those already unlocked.
		List<int> Before = new List<int>(ItemList.Load_UnlockedItems());

		// UnlockRuleTests shows three rooms giving 27 of 100, which is 9 each, so twelve rooms
		// give 108: one level with 8 carried over, matching the saves asserted below.
		MainNetwork.RoomsCleared = 12;
		PlayerLoop.Run(30);

		Assert.Equal(8, ES3.Load<int>("Progress", MainNetwork._ES3Settings));
		Assert.Equal(1, ES3.Load<int>("ProgressLevel", MainNetwork._ES3Settings));
		List<int> New = ItemList.Load_UnlockedItems().FindAll(Item => !Before.Contains(Item));
		int Unlocked = Assert.Single(New);
		Assert.True(ItemList.Items[Unlocked].ContainsKey("Locked"));
		Assert.False(ItemList.Items[Unlocked].ContainsKey("DontUnlockExp"));
	}

	[Fact]
	public void ShopItemIsBoughtWithCoins()
	{
		Player _Player = Begin(1, "Shop", new Vector3(-40, 1, 100));
		Room.IsSpecialRoom = true;
		Scene.Make("ShopOwner", null, new Vector3(0, 4, 100)).AddComponent<ShopOwner>();
		PlayerLoop.Step();
		// Per-player room keys are the player's view ID followed by the stat name.
		Scene.SetRoomProperty(ViewID(_Player) + "Coins", 20);
		int BombBag = ItemList.ItemNameToID("BombBag");
		GameObject Item = Scene.SpawnItem(new Vector3(-30, 9.5f, 100), BombBag, 5);
		// This wait happens before the approach; the loop then pins the player 1.5 units left of
		// the item each frame until it is taken or six seconds pass.
		PlayerLoop.Run(3.5f);

		float Start = Time.time;
		while(Item != null && Time.time - Start < 6)
		{
			_Player.transform.position = Item.transform.position + Vector3.left * 1.5f;
			PlayerLoop.Step();
		}
		PlayerLoop.Run(0.5f);

		Assert.True(Item == null);
		// 20 coins minus the item's cost of 5 leaves 15.
		Assert.Equal(15, Scene.RoomProperty(_Player, "Coins"));
		Assert.Equal(new short[] { (short)BombBag }, (short[])Scene.RoomProperty(_Player, "ItemList"));
		Assert.Equal(3, Scene.RoomProperty(_Player, "Bombs"));
		Assert.Equal(1, ChallengesManager.ChallState["1ShopItemBuy"]);
		Assert.Contains(Scene.ChatMessages(), Message => Scene.Visible(Message.GetComponent<TextMesh>().text) == "-5 Coins");
	}

	[Fact]
	public void AppearanceMenuOpensAndChangesColor()
	{
		Player _Player = Begin(0, "Hub", new Vector3(1, 2, 0));
		Hub_Appearance Station = Scene.BuildAppearanceStation(new Vector3(0, 2, 0));
		// Standing beside the station for two seconds makes the player the one being customized.
		PlayerLoop.Run(2);
		Assert.True(MainNetwork.DoCustomize == _Player.transform);

		// One right-arrow press gives a hue of 0.05; the color uses full saturation and value, and
		// the station label shows the same number.
		Input.Press(KeyCode.RightArrow);
		PlayerLoop.Run(0.3f);

		Assert.Equal(0.05f, _Player._HSV_Value);
		Assert.Equal(Color.HSVToRGB(0.05f, 1, 1), _Player._Color);
		Assert.Contains("[ < Color: 0.05 > ]", Scene.Visible(Station._TextMesh.text));
	}

	[Fact]
	public void VillainCutsceneUnlocksNextWorldAndKillsThePlayer()
	{
		Player _Player = Begin(1, "Villain", new Vector3(0, 1, 100));
		// The villain scene gets left and right entities at -30 and 30, the same setup
		// VillainRuleTests.VillainRoom uses.
		Room._LevelData._Entities.Add(new MyFunctions.Entity { type = "left", pos = new Vector3(-30, 0, 0) });
		Room._LevelData._Entities.Add(new MyFunctions.Entity { type = "right", pos = new Vector3(30, 0, 0) });
		Scene.BuildUnlockManager();
		Scene.BuildCamera(new Vector3(0, 4, 70));
		Scene.BuildVillain(new Vector3(0, 20, 100), 0);

		string FirstLine = null;
		// Runs to sixty seconds of game time and records the first bubble that reaches full text,
		// with its line breaks turned into spaces so the wrapped line compares as one sentence.
		while(Time.time < 60)
		{
			PlayerLoop.Step();
			foreach(ChatMsg Message in Scene.ChatMessages())
			{
				if(FirstLine == null && Message.IsShowingFullText)
				{
					FirstLine = Scene.Visible(Message.GetComponent<TextMesh>().text).Replace("\n", " ");
				}
			}
		}

		Assert.Equal("Oh... Hello! What a delightful surprise.", FirstLine);
		Assert.Equal(2, ES3.Load<int>("UnlockedMaxWorld", 1, MainNetwork._ES3Settings));
		string Char = Assert.Single(ES3.Load("UnlockedChars_V2", new List<string>(), MainNetwork._ES3Settings));
		// The unlocked character is one of these five, so only membership is checked.
		Assert.Contains(Char, new[] { "Baby", "Croc", "Squib", "Dully", "Spider" });
		Assert.Equal(0, _Player._PlayerStats.Health);
		Assert.Contains("Zone1", SteamManager.Achievements);
	}

	[Fact]
	public void ChatBubbleWrapsTypesOutAndEnds()
	{
		Player _Player = Begin(1, "Room", new Vector3(0, 1, 100));
		PlayerLoop.Step();
		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, ViewID(_Player), "Hello there this is a rather long message with many words in it", 0f, false);
		PlayerLoop.Step();
		ChatMsg Message = Assert.Single(Scene.ChatMessages());
		TextMesh Text = Message.GetComponent<TextMesh>();
		// Text types out, so one step after the RPC only the first letter is visible.
		Assert.Equal("H", Scene.Visible(Text.text));

		// In the expected text each wrapped line is at most 21 characters: "Hello there this is a"
		// is 21, "rather long message" is 19.
		PlayerLoop.Run(3);
		Assert.True(Message.IsShowingFullText);
		Assert.Equal("Hello there this is a\nrather long message\nwith many words in it", Scene.Visible(Text.text));

		// Two further seconds after the full text shows, the bubble is destroyed.
		PlayerLoop.Run(2);
		Assert.True(Message == null);
	}

	[Fact]
	public void CopterShootsANearbyPlayer()
	{
		// Ten units apart, inside the range that EnemyRuleTests checks from just beyond twenty.
		Player _Player = Begin(1, "Room", new Vector3(5, 1, 100));
		Scene.BuildCopter(new Vector3(15, 8, 100));

		bool Fired = false;
		for(int Frame = 0; Frame < 90; Frame++)
		{
			PlayerLoop.Step();
			Fired = Fired || Scene.Find<NewProjectile>().Length > 0;
		}

		Assert.True(Fired);
		Assert.True(_Player._PlayerStats.Health < 3);
	}

	[Fact]
	public void HidingDudeSnapsToWallAndFiresThreeProjectiles()
	{
		Begin(1, "Room", new Vector3(5, 1, 100));
		// The wall spans x 20 to 22 (centre 21, width 2), so the dude built at 19.5 is expected to
		// move onto the face at x = 20 and turn 90 degrees about z.
		Scene.BuildWall(new Vector3(21, 10, 100), new Vector3(2, 20, 10));
		HidingDude Dude = Scene.BuildHidingDude(new Vector3(19.5f, 5, 100));
		PlayerLoop.Step();
		Assert.Equal(new Vector3(20, 5, 100), Dude.transform.position);
		Assert.Equal(90, Dude.transform.localEulerAngles.z, 3);

		NewProjectile[] Projectiles = new NewProjectile[0];
		for(int Frame = 0; Frame < 90 && Projectiles.Length == 0; Frame++)
		{
			PlayerLoop.Step();
			Projectiles = Scene.Find<NewProjectile>();
		}

		Assert.Equal(3, Projectiles.Length);
		// Every projectile starts at the attack pivot.
		Assert.All(Projectiles, Projectile => Assert.Equal(Dude.AttackPivot.position, Projectile.transform.position));
	}

	[Fact]
	public void HomingMissilesHitAndTrailFades()
	{
		Begin(1, "Room", new Vector3(-10, 1, 100));
		Copter _Copter = Scene.BuildCopter(new Vector3(15, 8, 100));
		PlayerLoop.Step();
		EnemyVars Vars = _Copter.GetComponent<EnemyVars>();

		HomingMissile1 Missile = Scene.BuildHomingMissile1("HomingMissile_1", new Vector3(0, 3, 100));
		// Within 0.1 seconds the missile is expected to target the copter's main hitbox.
		PlayerLoop.Run(0.1f);
		Assert.True(Missile.Target == Vars.Hitbox_Main);
		bool Exploded = false;
		for(int Frame = 0; Frame < 180 && Missile != null; Frame++)
		{
			PlayerLoop.Step();
			Exploded = Exploded || Scene.Find<Missile_Explosion>().Length > 0;
		}
		Assert.True(Missile == null);
		Assert.True(Exploded);
		// HP of 6 after one missile hit, the same value the cluster bomb test expects after its
		// hit.
		Assert.Equal(6, Vars.HP);

		NewHomingMissile Homing = Scene.BuildNewHomingMissile(new Vector3(-10, 20, 100), 1.5f);
		TrailRenderer Trail = Homing.GetComponentInChildren<TrailRenderer>();
		for(int Frame = 0; Frame < 240 && Homing != null; Frame++)
		{
			PlayerLoop.Step();
		}
		Assert.True(Homing == null);
		// The trail outlives the missile: it is unparented when the missile is destroyed, then
		// destroyed itself within a further second.
		Assert.True(Trail != null && Trail.transform.parent == null);
		PlayerLoop.Run(1);
		Assert.True(Trail == null);
	}

	[Fact]
	public void ClusterBombKillsTheEnemyBelow()
	{
		Player _Player = Begin(1, "Room", new Vector3(-10, 1, 100));
		Room.EnemyCount = 1;
		Scene.BuildWall(new Vector3(21, 10, 100), new Vector3(2, 20, 10));
		HidingDude Dude = Scene.BuildHidingDude(new Vector3(19.5f, 5, 100));
		PlayerLoop.Step();

		// Built 1.5 units left of and 5 above the dude once it has snapped to the wall.
		ClusterBomb Bomb = Scene.BuildClusterBomb("ClusterBomb_1", Dude.transform.position + new Vector3(-1.5f, 5, 0), ViewID(_Player), 20);
		bool Exploded = false;
		for(int Frame = 0; Frame < 180; Frame++)
		{
			PlayerLoop.Step();
			Exploded = Exploded || Scene.Find<Missile_Explosion>().Length > 0;
		}

		Assert.True(Exploded);
		Assert.True(Bomb == null);
		Assert.True(Dude == null);
		// With 1000 as the default for a missing key, 999 shows one kill was counted.
		Assert.Equal(999, PlayerPrefs.GetInt("Kill1000Challenge", 1000));
		Assert.Equal(0, Room.EnemyCount);
	}

	[Fact]
	public void CoinDropTextCountsDownAndHides()
	{
		Player _Player = Begin(1, "Room", new Vector3(0, 1, 100));
		CoinDropText Drop = Scene.BuildCoinDropText(_Player.transform);
		PlayerLoop.Step();
		Assert.False(Drop.gameObject.activeSelf);

		Drop.Coins = 5;
		// StartTime is set to now, so the text reads 2.0 after one step and 1.0 a second later;
		// after another second the object has deactivated itself.
		Drop.StartTime = Time.time;
		Drop.gameObject.SetActive(true);
		PlayerLoop.Step();
		Assert.Equal("Drop Coins X5\n[2.0]", Drop.GetComponent<TextMesh>().text);
		PlayerLoop.Run(1);
		Assert.Equal("Drop Coins X5\n[1.0]", Drop.GetComponent<TextMesh>().text);
		PlayerLoop.Run(1);
		Assert.False(Drop.gameObject.activeSelf);
	}

	[Fact]
	public void PerkPanelShowsItsText()
	{
		NewScene(0);
		ChoosePerks Perks = Scene.BuildChoosePerks(new Vector3(10, 4, 0));
		PlayerLoop.Step();
		Assert.Equal("< Color: 55 >\n< Perk: None >\nPerks will be added\nto the game soon!\nAccept", Scene.Visible(Perks._Text.text));
	}

	[Fact]
	public void HoverPackChildrenShareOneMaterial()
	{
		NewScene(0);
		HoverPack Pack = Scene.BuildHoverPack(new Vector3(-10, 4, 0));
		PlayerLoop.Step();
		Assert.NotNull(Pack._Material);
		int Shared = 0;
		// Particle children are skipped; the others must hold the very same material object
		// (Assert.Same compares references), and there must be three of them.
		foreach(Transform Child in Pack.transform)
		{
			if(Child.GetComponent<ParticleSystem>() == null)
			{
				Assert.Same(Pack._Material, Child.GetComponent<Renderer>().sharedMaterial);
				Shared++;
			}
		}
		Assert.Equal(3, Shared);
		Assert.Same(Pack._Material, Pack.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial);
	}

	[Fact]
	public void SerializeViewCopiesStateToTheOtherCopy()
	{
		Begin(1, "Room", new Vector3(-60, 1, 100));
		Copter CopterA = Scene.BuildCopter(new Vector3(15, 8, 100));
		Copter CopterB = Scene.BuildCopter(new Vector3(30, 8, 100));
		HidingDude DudeA = Scene.BuildHidingDude(new Vector3(0, 20, 100));
		HidingDude DudeB = Scene.BuildHidingDude(new Vector3(5, 20, 100));
		// "LockedTimer:3" gives item A a lock timer, which is still above 2 after one step and
		// must arrive unchanged on item B.
		ItemNew ItemA = Scene.SpawnItem(new Vector3(-20, 9.5f, 100), 0, 0, "LockedTimer:3").GetComponent<ItemNew>();
		ItemNew ItemB = Scene.SpawnItem(new Vector3(20, 9.5f, 100), 0, 0).GetComponent<ItemNew>();
		PlayerLoop.Step();

		CopterA.transform.position = new Vector3(12, 9, 100);
		CopterA.GetComponent<EnemyVars>().HP = 7;
		// AnimState is private, so it is written by reflection on A and read back from B through
		// Field.
		typeof(Copter).GetField("AnimState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(CopterA, 2);
		DudeA.GetComponent<EnemyVars>().HP = 4;
		typeof(HidingDude).GetField("AnimState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DudeA, 1);
		Sync(CopterA, CopterB);
		Sync(DudeA, DudeB);
		Sync(ItemA, ItemB);

		Assert.Equal(new Vector3(12, 9, 100), CopterB.transform.position);
		Assert.Equal(2, Field(CopterB, "AnimState"));
		Assert.Equal(7, CopterB.GetComponent<EnemyVars>().HP);
		Assert.Equal(1, Field(DudeB, "AnimState"));
		Assert.Equal(4, DudeB.GetComponent<EnemyVars>().HP);
		Assert.Equal(ItemA.transform.position, ItemB.transform.position);
		Assert.True(ItemA.LockedTimer > 2);
		Assert.Equal(ItemA.LockedTimer, ItemB.LockedTimer);
	}
}
