// Stand-in for the game's SteamManager (Steamworks): achievements are recorded and logged, not sent to Steam.
using System.Collections.Generic;
using UnityEngine;

public class SteamManager
{
	static readonly List<string> UnlockedAchievements = new List<string>();

	public static IReadOnlyList<string> Achievements
	{
		get { return UnlockedAchievements.AsReadOnly(); }
	}

	static SteamManager ()
	{
		PlayerLoop.Resetting += UnlockedAchievements.Clear;
	}

	public static void UnlockAchievement (string name)
	{
		if (UnlockedAchievements.Contains(name))
		{
			return;
		}
		UnlockedAchievements.Add(name);
		Debug.Log("Achievement unlocked: " + name);
	}
}
