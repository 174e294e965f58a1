/*
 * Holds two shared static values, a volume factor and a string, which Scene.New resets.
 */
using UnityEngine;

public class CagedChar : MonoBehaviour
{
	public static float AudioVolume = 1;
	public static string JustUnlocked = string.Empty;
}
