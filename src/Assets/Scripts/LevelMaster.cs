/*
 * Static level state shared between scripts: the level index, lists of level objects,
 * LevelSettings by rounded depth, and the win streak, which is read through ES3 on each access and
 * is 0 when nothing is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelMaster : MonoBehaviour
{
	public static int LevelIndex = -1;
	public static List<GameObject> LevelObjects = new List<GameObject>();
	public static List<GameObject> LocalLevelObjects = new List<GameObject>();
	public static Hashtable _LevelSettings_Hash = new Hashtable();
	public static int WinStreak
	{
		get { return ES3.Load<int>("WinStreak", 0, MainNetwork._ES3Settings); }
	}
}
