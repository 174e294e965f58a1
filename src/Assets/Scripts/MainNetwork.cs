/*
 * Holds the game's shared static state: save settings, the main PhotonView, player lists, the
 * customize target, run counters and game-over tallies. It also handles RPCs for explosions,
 * object removal, item drops, chat bubbles and a camera glitch. Awake sets _ES3Settings and
 * _PhotonView and creates default save keys, so it must run before anything reads them.
 * DoExplodeNew shows the explosion on each receiver but deals damage only where the firing
 * player's view is local.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MainNetwork : MonoBehaviour
{
	public static ES3Settings _ES3Settings;
	public static PhotonView _PhotonView;

	public static List<MyFunctions.PlayerComponents> PlayersComponents = new List<MyFunctions.PlayerComponents>();
	public static Transform MyPlayer;
	public static Player MyPlayerScript;
	public static PhotonView MyPlayerPhotonView;

	public static Transform DoCustomize;
	public static string DoCustomizeWhat = string.Empty;

	public static int RoomsCleared;
	public static bool GamePaused;
	public static bool IsVillainScene;
	public static bool IsEndingScene;
	public static GameObject _ZoneUnlockMsg;
	public static Dictionary<string, int> GameOverStatsTally = new Dictionary<string, int>();

	/// <summary>
	/// This is true when no entry has health above 0, which includes an empty PlayersComponents.
	/// </summary>
	public static bool AllPlayersDead
	{
		get
		{
			foreach(MyFunctions.PlayerComponents Item in PlayersComponents)
			{
				if(Item._Player._PlayerStats.Health > 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	void Awake ()
	{
		_PhotonView = GetComponent<PhotonView>();
		_ES3Settings = new ES3Settings("SaveGame.es3");
		// Each Awake replaces the list, dropping any entries added before.
		PlayersComponents = new List<MyFunctions.PlayerComponents>();

		// Each default is written only when its key is missing, so an existing save keeps its
		// values. UnlockedSkins starts as just "Default", and Progress and ProgressLevel start at
		// 0.
		if(!ES3.KeyExists("UnlockedSkins", _ES3Settings))
		{
			ES3.Save<List<string>>("UnlockedSkins", new List<string>() { "Default" }, _ES3Settings);
		}
		if(!ES3.KeyExists("Progress", _ES3Settings))
		{
			ES3.Save<int>("Progress", 0, _ES3Settings);
		}
		if(!ES3.KeyExists("ProgressLevel", _ES3Settings))
		{
			ES3.Save<int>("ProgressLevel", 0, _ES3Settings);
		}
	}

	void Update ()
	{
		// Only the master client writes the property, and only when LevelIndex is missing or
		// differs from LevelMaster.LevelIndex. The cast assumes the stored value is an int.
		if(PhotonNetwork.isMasterClient && (PhotonNetwork.room.CustomProperties["LevelIndex"] == null || (int)PhotonNetwork.room.CustomProperties["LevelIndex"] != LevelMaster.LevelIndex))
		{
			ExitGames.Client.Photon.Hashtable _RoomProperties = new ExitGames.Client.Photon.Hashtable();
			_RoomProperties.Add("LevelIndex", LevelMaster.LevelIndex);
			PhotonNetwork.room.SetCustomProperties(_RoomProperties);
		}
	}

	/// <summary>
	/// Adds Value to Stat's running total, starting a new stat at 0. Calls with 2 and then 3 leave
	/// 5.
	/// </summary>
	public static void GameOverStats(string Stat, int Value)
	{
		if(!GameOverStatsTally.ContainsKey(Stat))
		{
			GameOverStatsTally.Add(Stat, 0);
		}
		GameOverStatsTally[Stat] = GameOverStatsTally[Stat] + Value;
	}

	[PunRPC]
	void DoExplodeNew(int PlayerID, Vector3 Pos, string[] Settings)
	{
		float Size = 1;
		float Dmg = 1;
		float Hue = 0;

		// Settings are "Name:value" strings parsed with invariant culture. Unknown names are
		// ignored, a later one of the same name wins, and missing ones keep Size 1, Dmg 1 and Hue
		// 0. For example, {"Size:2.5", "Dmg:4"} gives a red explosion of size 2.5 dealing 4, since
		// hue 0 at full saturation and value is (1, 0, 0).
		foreach(string Setting in Settings)
		{
			if(Setting.StartsWith("Size:"))
			{
				Size = float.Parse(Setting.Split(':')[1], CultureInfo.InvariantCulture);
			}
			if(Setting.StartsWith("Dmg:"))
			{
				Dmg = float.Parse(Setting.Split(':')[1], CultureInfo.InvariantCulture);
			}
			if(Setting.StartsWith("Color:"))
			{
				Hue = float.Parse(Setting.Split(':')[1], CultureInfo.InvariantCulture);
			}
		}

		// The effect is created on every client that runs this, before the ownership check.
		GameObject Obj = Instantiate(Resources.Load("Missile_Explosion"), Pos, Quaternion.identity) as GameObject;
		Obj.GetComponent<Missile_Explosion>()._Color = Color.HSVToRGB(Hue, 1, 1);
		Obj.GetComponent<Missile_Explosion>().ExploSize = Size;

		// Damage is skipped where the player's view is not local or cannot be found.
		if(PhotonView.Find(PlayerID) == null || !PhotonView.Find(PlayerID).isMine)
		{
			return;
		}

		List<EnemyVars> EnemiesHit = new List<EnemyVars>();
		// The sphere has radius Size on the EnemyHitBox layer. An enemy with several hit boxes
		// inside is listed once, so it takes Dmg once.
		foreach(Collider _Collider in Physics.OverlapSphere(Pos, Size, LayerMask.GetMask("EnemyHitBox")))
		{
			HitBox _HitBox = _Collider.GetComponent<HitBox>();
			if(_HitBox != null && _HitBox.Enemy != null && !EnemiesHit.Contains(_HitBox.Enemy.GetComponent<EnemyVars>()))
			{
				EnemiesHit.Add(_HitBox.Enemy.GetComponent<EnemyVars>());
			}
		}

		foreach(EnemyVars _EnemyVars in EnemiesHit)
		{
			_EnemyVars.DealDamage(Dmg);
			_EnemyVars.DoHitEffect();
		}
	}

	[PunRPC]
	void DoDestroyObject(string Name)
	{
		// Only the first non-null level object with that name is destroyed, and any others with
		// the same name remain.
		foreach(GameObject Obj in LevelMaster.LevelObjects)
		{
			if(Obj != null && Obj.name == Name)
			{
				Destroy(Obj);
				break;
			}
		}
	}

	[PunRPC]
	void DropItem(int PlayerID, int ItemID, string Data)
	{
		List<object> InstantiationData = new List<object>();
		InstantiationData.Add("ItemID:" + ItemID.ToString());
		// An empty Data adds nothing, so ItemID 7 with Data "X" sends {"ItemID:7", "X"}, and with
		// empty Data just {"ItemID:7"}.
		if(Data != string.Empty)
		{
			InstantiationData.Add(Data);
		}
		// The item drops 6 units to the player's right.
		SpawnItem(PlayerID, Vector3.right * 6, InstantiationData.ToArray());
	}

	[PunRPC]
	void DropItemForPlayerOnly(int PlayerID, int Count, string Icon)
	{
		// Each of the Count items appears 3 units above the player, tagged with OnlyForPlayerID. A
		// Count of 0 or less spawns none.
		for(int i = 0; i < Count; i++)
		{
			SpawnItem(PlayerID, Vector3.up * 3, new object[] { "ItemID:" + ItemList.ItemNameToID(Icon).ToString(), "OnlyForPlayerID:" + PlayerID.ToString() });
		}
	}

	void SpawnItem(int PlayerID, Vector3 Offset, object[] InstantiationData)
	{
		// Only the master client spawns, so each drop is created once, and nothing happens when
		// the player's view is not found.
		if(!PhotonNetwork.isMasterClient || PhotonView.Find(PlayerID) == null)
		{
			return;
		}

		Vector3 Pos = PhotonView.Find(PlayerID).transform.position + Offset;
		PhotonNetwork.Instantiate("ItemNew", Pos, Quaternion.identity, 0, InstantiationData);
	}

	[PunRPC]
	void DoUltimateCorruption(int Type)
	{
		// The timer becomes 3 + Type, so Type 2 gives 5.
		Cam.CameraGlitchTimer = 3 + Type;
	}

	[PunRPC]
	void SendMsg(int PlayerID, string Msg, float PushUp, bool IsNpcMsg)
	{
		PhotonView _PlayerView = PhotonView.Find(PlayerID);
		if(_PlayerView == null)
		{
			return;
		}

		// The bubble starts 3 units above the player, and its text, PushUp and IsNpcMsg are set
		// right after Instantiate.
		GameObject Obj = Instantiate(Resources.Load("ChatMsg"), _PlayerView.transform.position + Vector3.up * 3, Quaternion.identity) as GameObject;
		Obj.GetComponent<TextMesh>().text = Msg;
		Obj.GetComponent<ChatMsg>().PushUp = PushUp;
		Obj.GetComponent<ChatMsg>().IsNpcMsg = IsNpcMsg;
	}
}
