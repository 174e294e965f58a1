/*
 * Checks how UnlockManager handles queued unlocks and exp. Hub builds the level 0 hub with an
 * unlock manager and steps once. Tests then add entries to the static NewUnlocks queue or set
 * MainNetwork.RoomsCleared, step, and check saves through Saved and the shown text through
 * Scene.Labels.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UnlockRuleTests : GameTest
{
	UnlockManager Manager;

	void Hub()
	{
		NewScene(0);
		Scene.BuildMainNetwork();
		Scene.BuildRoom(0, "Hub");
		Manager = Scene.BuildUnlockManager();
		PlayerLoop.Step();
	}

	static T Saved<T>(string Key, T Default)
	{
		return ES3.Load(Key, Default, MainNetwork._ES3Settings);
	}

	[Fact]
	public void UnlockCharSavesAndShowsIt()
	{
		Hub();
		UnlockManager.NewUnlocks.Add(new object[] { "UnlockChar", "Croc" });
		PlayerLoop.Step();

		Assert.Equal(new List<string> { "Croc" }, Saved("UnlockedChars_V2", new List<string>()));
		Assert.Equal("Character Unlocked! | Croc", Scene.Labels());
	}

	[Fact]
	public void RandomSkinSkipsUnlockedAndLevelSkins()
	{
		Hub();
		ES3.Save("UnlockedSkins", new List<string> { "Default", "Camo", "Gold" }, MainNetwork._ES3Settings);
		UnlockManager.NewUnlocks.Add(new object[] { "UnlockRandomSkin" });
		// Two random-skin requests: the first shows Neon at once, passing over the three saved
		// skins; after eight seconds the queue is empty and Neon is the only skin added.
		UnlockManager.NewUnlocks.Add(new object[] { "UnlockRandomSkin" });
		PlayerLoop.Step();
		Assert.Equal("Skin Unlocked! | Neon", Scene.Labels());

		PlayerLoop.Run(8);
		Assert.Empty(UnlockManager.NewUnlocks);
		Assert.Equal(string.Empty, Scene.Labels());
		Assert.Equal(new List<string> { "Default", "Camo", "Gold", "Neon" }, Saved("UnlockedSkins", new List<string>()));
	}

	[Fact]
	public void ItemUnlockShowsNothingWhenAlreadyUnlocked()
	{
		Hub();
		int Mimic = ItemList.ItemNameToID("MimicsCurse");
		ItemList.Save_UnlockedItems(new List<int> { Mimic });
		// The item is already saved as unlocked, so the entry is dropped with no label.
		UnlockManager.NewUnlocks.Add(new object[] { "UnlockItem", Mimic, "Challenge:Mimic" });
		PlayerLoop.Step();
		Assert.Empty(UnlockManager.NewUnlocks);
		Assert.Equal(string.Empty, Scene.Labels());
	}

	[Fact]
	public void PartialExpIsSavedWithoutLevelUp()
	{
		Hub();
		List<int> Before = ItemList.Load_UnlockedItems();
		// Three rooms give 27 of 100, nine each, which is below a level, so 27 is saved and
		// ProgressToSpend returns to 0.
		MainNetwork.RoomsCleared = 3;
		PlayerLoop.Run(2);
		Assert.Equal("Progress | 27/100", Scene.Labels());

		PlayerLoop.Run(6);
		Assert.Equal(27, Saved("Progress", -1));
		Assert.Equal(0, Saved("ProgressLevel", -1));
		Assert.Equal(0, Manager.ProgressToSpend);
		Assert.Equal(Before, ItemList.Load_UnlockedItems());
		Assert.Equal(string.Empty, Scene.Labels());
	}

	[Fact]
	public void ExpIsNotSpentWhenNoLockedItemIsLeft()
	{
		Hub();
		List<int> All = new List<int>();
		for(int i = 0; i < ItemList.Items.Count; i++)
		{
			All.Add(i);
		}
		ItemList.Save_UnlockedItems(All);
		// With every item index unlocked, RoomsCleared is still reset to 0, but the saved 50 is
		// left as it was and no level is added.
		ES3.Save("Progress", 50, MainNetwork._ES3Settings);
		MainNetwork.RoomsCleared = 3;
		PlayerLoop.Step();

		Assert.Equal(0, MainNetwork.RoomsCleared);
		Assert.Equal(0, Manager.ProgressToSpend);
		Assert.Equal(50, Saved("Progress", -1));
		Assert.Equal(0, Saved("ProgressLevel", -1));
		Assert.Equal(string.Empty, Scene.Labels());
	}
}
