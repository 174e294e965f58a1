/*
 * Checks challenge unlock rules in a level-1 room: each test feeds state through
 * ChallengesManager's AddState or SetState, PlayerPrefs or LevelSettings fields, steps one frame
 * so the manager can judge it, then reads the completed list saved under ChallengesDone_V2 and the
 * queue in UnlockManager.NewUnlocks. World1Room builds the room at 100 with the given event type,
 * the manager and a player inside it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ChallengeRuleTests : GameTest
{
	ChallengesManager Manager;

	LevelSettings World1Room(string Event)
	{
		NewScene(1);
		Scene.BuildMainNetwork();
		LevelSettings Room = Scene.BuildRoom(100, Event);
		Manager = Scene.BuildChallengesManager();
		Scene.BuildPlayer(new Vector3(0, 1, 100));
		return Room;
	}

	static List<string> Done()
	{
		// The empty default lets tests read the list before anything has been saved.
		return ES3.Load("ChallengesDone_V2", new List<string>(), MainNetwork._ES3Settings);
	}

	[Fact]
	public void QuickNeedsTenSecondsAndSetStateReplaces()
	{
		World1Room("Room");
		ChallengesManager.AddState("RoomClearTime", 12);
		PlayerLoop.Step();
		Assert.Empty(Done());

		// SetState replaces the 12, where AddState would have made 20; 12 leaves the list empty
		// and 8 unlocks Quick.
		ChallengesManager.SetState("RoomClearTime", 8);
		PlayerLoop.Step();
		Assert.Equal(new List<string> { "Quick" }, Done());
		Assert.Equal(new object[] { "UnlockChar", "Quick", "Challenge:Quick" }, UnlockManager.NewUnlocks[0]);
	}

	[Fact]
	public void AddStateAddsInts()
	{
		World1Room("Room");
		ChallengesManager.AddState("BuyHeart", 6);
		PlayerLoop.Step();
		Assert.Empty(Done());

		// 6 plus 4 gives 10, which unlocks Affectionate where 6 alone did not.
		ChallengesManager.AddState("BuyHeart", 4);
		PlayerLoop.Step();
		Assert.Equal(10, (int)ChallengesManager.ChallState["BuyHeart"]);
		Assert.Equal(new List<string> { "Affectionate" }, Done());
	}

	[Fact]
	public void BossChallengesNeedBothTimeFlagsEighteenSecondsAndNoDamage()
	{
		LevelSettings Room = World1Room("Boss");
		Room.Level_Name = "BuffDude";
		Room.EnemyCount = 0;
		ChallengesManager.AddState("BuffDudeTookDamage", true);
		Room.StartTimeSet = true;
		Room.EndTimeSet = true;
		Room.RoomTimer = 19f;
		PlayerLoop.Step();
		Assert.Empty(Done());

		// Each step drops one condition: 19 seconds, then no start flag, then no end flag; only
		// with both flags set and 18.9 seconds does Bosskiller appear.
		Room.RoomTimer = 18.9f;
		Room.StartTimeSet = false;
		PlayerLoop.Step();
		Assert.Empty(Done());

		Room.StartTimeSet = true;
		Room.EndTimeSet = false;
		PlayerLoop.Step();
		Assert.Empty(Done());

		Room.EndTimeSet = true;
		PlayerLoop.Step();
		Assert.Equal(new List<string> { "Bosskiller" }, Done());
	}

	[Fact]
	public void FailyNeedsNoEnemiesAndAllWavesDone()
	{
		LevelSettings Room = World1Room("Faily");
		Room.EnemyList = new List<string> { "Copter", "HidingDude" };
		Room.EnemyCount = 1;
		Room.EnemyWave = 2;
		PlayerLoop.Step();
		Room.EnemyCount = 0;
		Room.EnemyWave = 1;
		PlayerLoop.Step();
		Assert.Empty(Done());

		Room.EnemyWave = 2;
		PlayerLoop.Step();
		Assert.Equal(new List<string> { "Faily" }, Done());
	}

	[Fact]
	public void KillCounterUnlocksAtZero()
	{
		World1Room("Room");
		// Each SetKill1000Challenge call takes one off the counter: 2 becomes 1 with no unlock,
		// then the second call unlocks.
		PlayerPrefs.SetInt("Kill1000Challenge", 2);
		ChallengesManager.SetKill1000Challenge();
		PlayerLoop.Step();
		Assert.Equal(1, PlayerPrefs.GetInt("Kill1000Challenge", 1000));
		Assert.Empty(Done());

		ChallengesManager.SetKill1000Challenge();
		PlayerLoop.Step();
		Assert.Equal(new List<string> { "Mountain of Corpses" }, Done());
		Assert.Equal(new object[] { "UnlockItem", ItemList.ItemNameToID("DemonicScepter"), "Challenge:Mountain of Corpses" }, UnlockManager.NewUnlocks[0]);
	}

	[Fact]
	public void ChallengeIsUnlockedAndQueuedOnce()
	{
		World1Room("Room");
		// Mimic is already done, so only the first Quick changes anything: one entry added and one
		// unlock queued.
		ES3.Save("ChallengesDone_V2", new List<string> { "Mimic" }, MainNetwork._ES3Settings);
		Manager.DoUnlock("Mimic");
		Manager.DoUnlock("Quick");
		Manager.DoUnlock("Quick");

		Assert.Equal(new List<string> { "Mimic", "Quick" }, Done());
		Assert.Single(UnlockManager.NewUnlocks);
		Assert.Equal("UnlockChar", UnlockManager.NewUnlocks[0][0]);
	}

	[Fact]
	public void HubClearsTheRunState()
	{
		World1Room("Room");
		ChallengesManager.AddState("BuyHeart", 3);
		PlayerLoop.Step();
		Assert.True(ChallengesManager.ChallState.Contains("GameStarted"));

		LevelMaster.LevelIndex = 0;
		PlayerLoop.Step();
		Assert.Empty(ChallengesManager.ChallState);
	}
}
