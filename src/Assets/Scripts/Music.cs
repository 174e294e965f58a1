/*
 * One static string, TrackOverride, which stays empty until some code sets it.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	public static string TrackOverride = string.Empty;
}
