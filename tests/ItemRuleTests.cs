/*
 * Checks pickup rules through the room properties that a pickup writes. World builds one room and
 * a player at (0, 1, 100), steps once, then gives that player's coins key a starting value. Spawn
 * drops an item two units to the player's right, and Taken steps until the item is destroyed or a
 * time limit passes, so true means it was picked up. Mine reads the player's own keys, which are
 * prefixed with the view ID, while Room reads shared keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ItemRuleTests : GameTest
{
	/// <summary>
	/// Item IDs, also used as indices into ItemList.Items, so they must match the order of that
	/// list.
	/// </summary>
	const int HealingHeart = 0, LaserCannon = 1, MimicsCurse = 12, UltimateCorruption = 14, Malbyte = 15, TwitchBits = 16;
	const int CorruptData = 17, SpikedPendant = 18, Zapper = 19, GlitchBlade = 20, VirusCore = 21, BombBag = 23, HeartContainer = 24;

	Player _Player;
	int ViewID;

	void World(int LevelIndex, int Coins)
	{
		NewScene(LevelIndex);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(100, "Room");
		_Player = Scene.BuildPlayer(new Vector3(0, 1, 100));
		PlayerLoop.Step();
		ViewID = _Player.GetComponent<PhotonView>().viewID;
		Scene.SetRoomProperty(ViewID.ToString() + "Coins", Coins);
	}

	/// <summary>
	/// Data strings are passed on as item options, such as OnlyForPlayerID, IsHidden or
	/// LockedTimer.
	/// </summary>
	static GameObject Spawn(int ItemID, int Cost, params string[] Data)
	{
		return Scene.SpawnItem(new Vector3(2, 1, 100), ItemID, Cost, Data);
	}

	static bool Taken(GameObject Item, float Seconds)
	{
		float Start = Time.time;
		// Null comparison detects destroyed objects through Unity's equality override.
		while(Item != null && Time.time - Start < Seconds)
		{
			PlayerLoop.Step();
		}
		return Item == null;
	}

	static bool Take(int ItemID, params string[] Data)
	{
		return Taken(Spawn(ItemID, 0, Data), 6);
	}

	object Mine(string Key)
	{
		return PhotonNetwork.room.CustomProperties[ViewID.ToString() + Key];
	}

	static object Room(string Key)
	{
		return PhotonNetwork.room.CustomProperties[Key];
	}

	[Fact]
	public void TooFewCoinsLeaveItemAndCoins()
	{
		World(1, 5);
		// The cost of 10 exceeds the 5 coins, so the item stays and the coins are untouched.
		Assert.False(Taken(Spawn(BombBag, 10), 6));
		Assert.Equal(5, Mine("Coins"));
		Assert.Null(Mine("ItemList"));
	}

	[Fact]
	public void ItemForAnotherPlayerIsNotTaken()
	{
		World(1, 0);
		// An ID 500 above the player's own never matches this player.
		Assert.False(Taken(Spawn(BombBag, 0, "OnlyForPlayerID:" + (ViewID + 500).ToString()), 6));
		Assert.Null(Mine("ItemList"));
	}

	[Fact]
	public void DisabledItemIsTakenOnlyWhenEnabled()
	{
		World(1, 0);
		GameObject Item = Spawn(BombBag, 0);
		// While disabled, the item survives six seconds of the player standing next to it.
		Item.GetComponent<PhotonView>().RPC("DoDisable", PhotonTargets.All, true);
		Assert.False(Taken(Item, 6));

		Item.GetComponent<PhotonView>().RPC("DoDisable", PhotonTargets.All, false);
		Assert.True(Taken(Item, 3));
		Assert.Equal(3, Mine("Bombs"));
	}

	[Fact]
	public void HiddenItemOpensOnFirstApproach()
	{
		World(1, 5);
		// A hidden item costing 1: the first approach only opens it, without a chat message, and a
		// later pickup takes 1 of the 5 coins.
		GameObject Item = Spawn(BombBag, 1, "IsHidden");
		ItemNew _ItemNew = Item.GetComponent<ItemNew>();
		PlayerLoop.Step();
		while(_ItemNew.IsHidden && Time.time < 8)
		{
			PlayerLoop.Step();
		}
		Assert.False(_ItemNew.IsHidden);
		Assert.True(Item != null);
		Assert.Empty(Scene.Find<ChatMsg>());

		Assert.True(Taken(Item, 3));
		Assert.Equal(4, Mine("Coins"));
		Assert.Equal(new short[] { BombBag }, Mine("ItemList"));
	}

	[Fact]
	public void SecondActiveItemDropsTheFirst()
	{
		World(1, 0);
		Assert.True(Take(Zapper));
		Assert.Equal(4, Room("ActiveItemCD19"));
		Assert.Equal(4, Room("ActiveItemCDMax19"));
		Assert.Equal(4, _Player.ActiveItemCooldownMax);

		// A second active item replaces the first in ItemList and drops the first into the scene;
		// four seconds later the dropped item is still there and the list is unchanged.
		Assert.True(Take(LaserCannon));
		Assert.Equal(new short[] { LaserCannon }, Mine("ItemList"));
		Assert.Equal(6, Room("ActiveItemCDMax1"));
		Assert.Equal(6, _Player.ActiveItemCooldownMax);
		PlayerLoop.Step();
		ItemNew Dropped = Assert.Single(Scene.Find<ItemNew>());
		Assert.Equal(Zapper, Dropped.ItemID);
		PlayerLoop.Run(4);
		Assert.True(Dropped != null);
		Assert.Equal(new short[] { LaserCannon }, Mine("ItemList"));
	}

	[Fact]
	public void ThreeCorruptionItemsSpawnUltimateCorruptionForThePlayer()
	{
		World(1, 0);
		Assert.True(Take(CorruptData));
		Assert.IsType<int>(Room("CorruptData"));
		Assert.True(Take(GlitchBlade));
		Assert.Null(Room("UltimateCorruption"));

		// The third corruption item sets the room flag, marks this player's key, queues the
		// UltimateCorruption unlock and spawns that item reserved for this player through
		// OnlyForPlayerID.
		Assert.True(Take(VirusCore));
		Assert.Equal(true, Room("UltimateCorruption"));
		Assert.Equal(true, Mine("SynergySpawnedUltimateCorruption"));
		Assert.Equal(new object[] { "UnlockItem", UltimateCorruption }, Assert.Single(UnlockManager.NewUnlocks));
		PlayerLoop.Step();
		ItemNew Spawned = Assert.Single(Scene.Find<ItemNew>());
		Assert.Equal(UltimateCorruption, Spawned.ItemID);
		Assert.Equal(ViewID, Spawned.OnlyForPlayerID);
	}

	[Fact]
	public void SynergyResultTakenByAnotherLeavesTheNextResult()
	{
		World(1, 0);
		Scene.SetRoomProperty("UltimateCorruption", true);
		// A temporary entry whose SynergyResult names Corruption with 3; since the room already
		// has UltimateCorruption, the test expects this entry to be the one spawned.
		Dictionary<string, object> Crown = new Dictionary<string, object>() { { "Icon", "GlitchCrown" }, { "Rarity", 2 }, { "SynergyResult", new object[] { "Corruption", 3 } }, { "IconTex", ItemList.Items[UltimateCorruption]["IconTex"] } };
		ItemList.Items.Add(Crown);
		try
		{
			Take(CorruptData);
			Take(GlitchBlade);
			Take(VirusCore);
			Assert.Null(Mine("SynergySpawnedUltimateCorruption"));
			Assert.Equal(true, Mine("SynergySpawnedGlitchCrown"));
		}
		finally
		{
			// ItemList.Items is static and shared by later tests, so the entry is removed even
			// when an assert fails.
			ItemList.Items.Remove(Crown);
		}
	}

	[Fact]
	public void HealthItemsChangeStats()
	{
		World(1, 0);
		Scene.SetRoomProperty(ViewID.ToString() + "HealthMax", 2);
		Scene.SetRoomProperty(ViewID.ToString() + "Health", 1);
		// Values are written as max/current, starting from 2/1: HeartContainer gives 3/2 and
		// HealingHeart gives 4/4.
		Take(HeartContainer);
		Assert.Equal("3/2", Mine("HealthMax") + "/" + Mine("Health"));
		Take(HealingHeart);
		Assert.Equal("4/4", Mine("HealthMax") + "/" + Mine("Health"));
		// Each SpikedPendant halves both values: 4/4 becomes 2/2, then 1/1.
		Take(SpikedPendant);
		Assert.Equal("2/2", Mine("HealthMax") + "/" + Mine("Health"));
		Take(SpikedPendant);
		Assert.Equal("1/1", Mine("HealthMax") + "/" + Mine("Health"));
	}

	[Fact]
	public void SpecialItemsWriteRoomAndSave()
	{
		World(3, 0);
		ES3.Save("UpgradeCurrency", 4, MainNetwork._ES3Settings);
		Assert.True(Take(MimicsCurse));
		Assert.Equal(3, Room("MimicsCurse"));
		Assert.True(Take(Malbyte));
		// Malbyte raises the saved upgrade currency from 4 to 5.
		Assert.Equal(5, ES3.Load("UpgradeCurrency", 0, MainNetwork._ES3Settings));
		Assert.True(Take(TwitchBits, "TwitchBits:Viewer"));
		Assert.Equal(_Player.transform, ((GameObject)Twitch.ViewerBitsDrones["Viewer"]).GetComponent<TwitchBitsDrone>().ToFollow);
		Assert.Equal(1, MainNetwork.GameOverStatsTally["ItemsAquired"]);
	}
}
