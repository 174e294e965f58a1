/*
 * Checks villain cutscene outcomes. VillainRoom builds a Villain room for the given world, with
 * left and right entities, a player and a camera. Villain spawns a VillainAnim of a given type
 * above it, and RunUntilGone steps until that object is destroyed or 40 seconds pass. The tests
 * then check the saved world, characters, win streak, achievements and unlock queue.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class VillainRuleTests : GameTest
{
	Player _Player;

	void VillainRoom(int World)
	{
		NewScene(World);
		Scene.BuildMainNetwork();
		LevelSettings Room = Scene.BuildRoom(100, "Villain");
		Room._LevelData._Entities.Add(new MyFunctions.Entity { type = "left", pos = new Vector3(-30, 0, 0) });
		Room._LevelData._Entities.Add(new MyFunctions.Entity { type = "right", pos = new Vector3(30, 0, 0) });
		_Player = Scene.BuildPlayer(new Vector3(0, 1, 100));
		Scene.BuildCamera(new Vector3(0, 4, 70));
	}

	static VillainAnim Villain(int Type)
	{
		return Scene.BuildVillain(new Vector3(0, 20, 100), Type);
	}

	static void RunUntilGone(VillainAnim _Villain)
	{
		float Start = Time.time;
		while(_Villain != null && Time.time - Start < 40)
		{
			PlayerLoop.Step();
		}
	}

	/// <summary>
	/// Missing keys read as 0.
	/// </summary>
	static int Saved(string Key)
	{
		return ES3.Load(Key, 0, MainNetwork._ES3Settings);
	}

	[Fact]
	public void FinalBossVillainsStartTheFightThenClearTheirRoomFlag()
	{
		VillainRoom(6);
		FinalGlitch_Form1 Boss = Scene.BuildBoss("FinalGlitch_Form1", new Vector3(0, 10, 100)).GetComponent<FinalGlitch_Form1>();
		// Type 1 is expected to move the boss to state 1 and set VillainStarter; type 2 then moves
		// it to state 2 and removes the key.
		VillainAnim Before = Villain(1);
		RunUntilGone(Before);
		Assert.True(Before == null);
		Assert.Equal(1, Boss.State);
		Assert.Equal(true, PhotonNetwork.room.CustomProperties["VillainStarter"]);

		VillainAnim After = Villain(2);
		RunUntilGone(After);
		Assert.True(After == null);
		Assert.Equal(2, Boss.State);
		Assert.False(PhotonNetwork.room.CustomProperties.ContainsKey("VillainStarter"));
	}

	[Fact]
	public void LineLeftOfTheScreenShrinksAndTheSceneGoesOn()
	{
		VillainRoom(1);
		// The camera offset places the villain's line left of the view; by 22 seconds the bubble's
		// x scale is expected to be 0 or below.
		Cam._Camera.GetComponent<Cam>().Offset = new Vector3(40, 3, -30);
		Villain(0);
		PlayerLoop.Run(22);

		ChatMsg Line = Assert.Single(Scene.ChatMessages());
		Assert.StartsWith("I've taken a liking", Scene.Visible(Line.GetComponent<TextMesh>().text));
		Assert.True(Line.transform.localScale.x <= 0);
	}

	[Fact]
	public void EndingAddsToTheWinStreak()
	{
		VillainRoom(6);
		ES3.Save("UnlockedMaxWorld", 6, MainNetwork._ES3Settings);
		// Max world is already 6, so it stays 6 while the win streak goes to 1 and the
		// achievements Zone6 and WS1 are recorded in that order.
		Villain(6);
		PlayerLoop.Run(44);

		Assert.Equal(1, Saved("WinStreak"));
		Assert.Equal(6, Saved("UnlockedMaxWorld"));
		Assert.Equal(new[] { "Zone6", "WS1" }, SteamManager.Achievements);
		Assert.Equal(new object[] { "UnlockChar", "GlitchPixel" }, Assert.Single(UnlockManager.NewUnlocks));
	}

	[Fact]
	public void CharactersAlreadyUnlockedAreNotDrawnAgain()
	{
		VillainRoom(1);
		// All five characters from the draw are saved, so nothing is queued, yet world 1 still
		// raises the saved max to 2.
		ES3.Save("UnlockedChars_V2", new List<string> { "Baby", "Croc", "Squib", "Dully", "Spider" }, MainNetwork._ES3Settings);
		Villain(0);
		PlayerLoop.Run(57);

		Assert.Equal(2, Saved("UnlockedMaxWorld"));
		Assert.Empty(UnlockManager.NewUnlocks);
		Assert.Equal(string.Empty, CagedChar.JustUnlocked);
	}

	[Fact]
	public void WorldAlreadyUnlockedChangesNoSave()
	{
		VillainRoom(2);
		// The saved max of 3 is above world 2, so it stays 3, no character key is written and no
		// zone message is set, though the player still dies.
		ES3.Save("UnlockedMaxWorld", 3, MainNetwork._ES3Settings);
		Villain(0);
		PlayerLoop.Run(57);

		Assert.Equal(0, _Player._PlayerStats.Health);
		Assert.Equal(3, Saved("UnlockedMaxWorld"));
		Assert.False(ES3.KeyExists("UnlockedChars_V2", MainNetwork._ES3Settings));
		Assert.Empty(UnlockManager.NewUnlocks);
		Assert.Equal(0, ZoneUnlockMsg.UnlockedZone);
	}
}
