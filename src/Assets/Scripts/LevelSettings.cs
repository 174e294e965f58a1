/*
 * Per-room settings that register themselves on Awake in LevelMaster._LevelSettings_Hash, keyed by
 * z position rounded to a multiple of 100, where Player.UpdateStats looks up its current room.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
	public string Event = string.Empty;
	public string Level_Name = string.Empty;

	public int EnemyCount;
	public int EnemyWave;
	public List<string> EnemyList = new List<string>();
	public List<Vector2> EnemySpawnPoints = new List<Vector2>();

	public bool StartTimeSet;
	public bool EndTimeSet;
	public float RoomTimer;

	public bool IsSpecialRoom;
	public int Zpos;
	public int ItemsCount;

	public Transform Portal;
	public Transform Portal_Boss;
	public Transform Portal_Secret;

	public Bounds LevelBounds;
	public LevelData _LevelData = new LevelData();

	void Awake ()
	{
		// Rounds z to a multiple of 100; for example, z 260 gives 2.6, rounds to 3, and becomes
		// key 300. Player uses the same formula, so the two must stay equal. A later room with the
		// same key replaces an earlier one.
		Zpos = Mathf.RoundToInt(transform.position.z / 100) * 100;
		LevelMaster._LevelSettings_Hash[Zpos] = this;
	}
}
