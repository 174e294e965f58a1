/*
 * Tracks challenge progress during a run and unlocks a challenge's reward the first time its
 * condition holds. Other scripts record run events through AddState and SetState into the shared
 * ChallState table, or count down lifetime totals in PlayerPrefs through the Set...Challenge
 * methods. Update checks every condition each frame and calls DoUnlock. DoUnlock appends the name
 * to the saved "ChallengesDone_V2" list and queues a popup entry in UnlockManager.NewUnlocks. When
 * LevelIndex is -1 or 0, the run state is cleared and the challenge list is rebuilt so its
 * progress text is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ChallengesManager : MonoBehaviour {
	/// <summary>
	/// Per-run values keyed by event name (for example "BuyHeart", "RoomsCleared"); it is static,
	/// so every script shares one table until Update clears it.
	/// </summary>
	public static Hashtable ChallState = new Hashtable();
	/// <summary>
	/// In-memory copy of the saved unlocked names, so DoUnlock can skip names already unlocked
	/// without loading the save each frame.
	/// </summary>
	private HashSet<string> ChallengesDone = new HashSet<string>();
	/// <summary>
	/// Static catalogue that DoUnlock searches by Name to find what a challenge unlocks ("Char"
	/// with a character name, or "Item" with an item name).
	/// </summary>
	public static List<MyFunctions.ChallengeInfo> ChallengesList = new List<MyFunctions.ChallengeInfo>();

	void Awake()
	{
		SetChallList();
	}

	/// <summary>
	/// Clears the list before adding, so repeated calls rebuild it rather than adding duplicates;
	/// descriptions with counters read PlayerPrefs at the time of the call.
	/// </summary>
	void SetChallList()
	{
		ChallengesList.Clear();
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Untouchable", "clear 10 rooms in a row without taking damage", "Char", "Igor"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Quick", "Clear a room in 10 or less seconds", "Char", "Quick"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Faily", "Find and clear the secret faily room", "Char", "Faily"));
		// The saved value counts down from 500, so progress is 500 minus the remainder, clamped to
		// 0..500; a saved 380 shows "(120/500)".
		ChallengesList.Add(new MyFunctions.ChallengeInfo("The Stomper!", "Stomp on enemies 500 times (" + Mathf.RoundToInt(Mathf.Clamp(500 - PlayerPrefs.GetInt("StompChallenge", 500), 0, 500)) + "/500)", "Char", "Bob"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Affectionate", "Buy 10 hearts in one playthrough", "Item", "HealingHeart"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Secret Room", "Find a secret room", "Item", "LaserCannon"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Mimic", "Defeat the mimic", "Item", "GlitchChests"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Shopkeeper", "Defeat the Shopkeeper", "Item", "MoneyPower"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Out of stock", "buy all 3 items in the shop", "Item", "SwirlShots"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Boxing Champ", "defeat world 3 boss without taking damage", "Item", "TNT")); 
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Bosskiller", "defeat a boss in less than 15 seconds" , "Item", "HeadPlant"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Teamwork Needed!", "win the Timed Challenge in 15 or less seconds" , "Item", "Multithreading"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Bomb Specialist", "Kill 10 enemies at once with a bomb" , "Item", "CrazyBombs"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Mountain of Corpses", "Kill 1000 enemies (" + Mathf.RoundToInt(Mathf.Clamp(1000 - PlayerPrefs.GetInt("Kill1000Challenge", 1000), 0, 1000)) + "/1000)" , "Item", "DemonicScepter"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("No Fear!", "Carry 5 Corrupt Pickups at once", "Item", "Death"));
		ChallengesList.Add(new MyFunctions.ChallengeInfo("Something to cool your anger...", "Die 50 times (" + Mathf.RoundToInt(Mathf.Clamp(50 - PlayerPrefs.GetInt("Die50TimesChallenge", 50), 0, 50)) + "/50)" , "Item", "IceCube"));

		ChallengesList.Add(new MyFunctions.ChallengeInfo("Nibble", "$/&3/&%$764 §F564§E /&4e%/&$Vb ????", "Char", "Nibble"));
	}

	void Update()
	{
		// At level index -1 or 0, run state is reset at most once, because the Count check stops
		// the clear from repeating each frame.
		if (LevelMaster.LevelIndex == -1 || LevelMaster.LevelIndex == 0)
		{
			if (ChallState.Count > 0)
			{
				ChallState.Clear();
				SetChallList();
			}
			return;
		}

		// This key makes Count non-zero once a level has been entered, so the next visit to index
		// -1 or 0 always triggers the reset.
		if (!ChallState.Contains("GameStarted"))
		{
			ChallState.Add("GameStarted", 0);
		}

		if (ChallState.Contains("BuyHeart")) 
		{
			if ((int)ChallState["BuyHeart"] >= 10) 
			{
				DoUnlock ("Affectionate");
			}
		}

		if (MainNetwork.MyPlayerScript.Current_LevelSettings.Event == "SecretRoom") 
		{
			DoUnlock("Secret Room");
		}

		// The room counts as cleared when no enemies remain and the wave index has reached the
		// number of entries in EnemyList.
		if (MainNetwork.MyPlayerScript.Current_LevelSettings.Event == "Faily") 
		{
			if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyWave >= MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyList.Count) 
			{
				DoUnlock("Faily");
			}
		}

		if (MainNetwork.MyPlayerScript.Current_LevelSettings.Event == "Nibble") 
		{
			if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyWave >= MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyList.Count) 
			{
				DoUnlock("Nibble");
			}
		}

		// Unlocks when the recorded value is 10 or less; the value is cast to int, so it must have
		// been stored as an int.
		if (ChallState.Contains("RoomClearTime"))
		{
			if ((int)ChallState["RoomClearTime"] <= 10) 
			{
				DoUnlock("Quick");
			}
		}

		if (ChallState.Contains("MimicDefeat")) 
		{
				DoUnlock("Mimic");
		}

		if (ChallState.Contains("ShopkeeperDefeat")) 
		{
				DoUnlock("Shopkeeper");
		}

		// The key is prefixed with the level index, so purchases are counted per level: in level 4
		// the key is "4ShopItemBuy" and it unlocks at 3.
		if (ChallState.Contains(LevelMaster.LevelIndex.ToString() + "ShopItemBuy")) 
		{
			print((int)ChallState[LevelMaster.LevelIndex.ToString() + "ShopItemBuy"]);
			if ((int)ChallState[LevelMaster.LevelIndex.ToString() + "ShopItemBuy"] >= 3) 
			{
				DoUnlock("Out of stock");
			}
		}
		if (MainNetwork.MyPlayerScript.Current_LevelSettings.Event == "Boss" && MainNetwork.MyPlayerScript.Current_LevelSettings.Level_Name == "BuffDude") 
		{
			// Any record under "BuffDudeTookDamage" in this run blocks the unlock, whatever its
			// value.
			if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && !ChallState.Contains("BuffDudeTookDamage")) 
			{
				DoUnlock("Boxing Champ");
			}
		}

		if (MainNetwork.MyPlayerScript.Current_LevelSettings.Event == "Boss") 
		{
			// Both time flags must be set so that RoomTimer holds a finished duration before it is
			// floored and compared.
			if (MainNetwork.MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MainNetwork.MyPlayerScript.Current_LevelSettings.StartTimeSet && MainNetwork.MyPlayerScript.Current_LevelSettings.EndTimeSet)
			{
				if (Mathf.FloorToInt (MainNetwork.MyPlayerScript.Current_LevelSettings.RoomTimer) <= 18) 
				{
					DoUnlock("Bosskiller");
				}
			}
		}

		if (ChallState.Contains("RoomsCleared"))
		{
			if ((int)ChallState["RoomsCleared"] >= 10) 
			{
				DoUnlock("Untouchable");
			}
		}

		// These totals are kept across runs in PlayerPrefs and count down; each unlocks once its
		// value reaches 0 or below.
		if (PlayerPrefs.GetInt("StompChallenge", 500) <= 0)
		{
			DoUnlock("The Stomper!");
		}

		if (PlayerPrefs.GetInt("Kill1000Challenge", 1000) <= 0)
		{
			DoUnlock("Mountain of Corpses");
		}

		if (PlayerPrefs.GetInt("Die50TimesChallenge", 50) <= 0)
		{
			DoUnlock("Something to cool your anger...");
		}
	}

	/// <summary>
	/// Called every frame while a condition holds, so it has to be cheap and idempotent for names
	/// already unlocked.
	/// </summary>
	public void DoUnlock(string _ChallengeName)
	{
		if (ChallengesDone.Contains (_ChallengeName)) {
			return;
		} else {
			// On a cache miss the cache is reloaded from the save, so a name saved elsewhere does
			// not queue a second popup.
			List<string> ChallengesDone_CLOUD = ES3.Load ("ChallengesDone_V2", new List<string> (), MainNetwork._ES3Settings); // THIS IS TO UPDATE THE HASHSET SO NO MULTIPLE UNLOCK POPUPS SHOW
			ChallengesDone.Clear ();
			foreach (string Item in ChallengesDone_CLOUD)
			{
				ChallengesDone.Add (Item);
			}
		}

		if (!ChallengesDone.Contains(_ChallengeName))
		{
			print("Unlock Challenge: " + _ChallengeName);



			// Loads the list again, appends, and saves the whole list; ChallengesDone is then
			// rebuilt from the saved list.
			List<string> ChallengesDone_CLOUD = ES3.Load("ChallengesDone_V2", new List<string>(), MainNetwork._ES3Settings);

			ChallengesDone_CLOUD.Add(_ChallengeName);

			ES3.Save("ChallengesDone_V2", ChallengesDone_CLOUD, MainNetwork._ES3Settings);

			ChallengesDone.Clear();

			foreach (string Item in ChallengesDone_CLOUD)
			{
				ChallengesDone.Add(Item);
			}

			// Queues {"UnlockItem", item ID, "Challenge:Name"} or {"UnlockChar", character name,
			// "Challenge:Name"}; a name missing from ChallengesList is saved but queues nothing.
			foreach (MyFunctions.ChallengeInfo Challenge in ChallengesList)
			{
				if (Challenge.Name == _ChallengeName)
				{
					List<object> NewUnlockData = new List<object>();

					if (Challenge.UnlockType == "Item")
					{
						NewUnlockData.Add("UnlockItem");
						NewUnlockData.Add(ItemList.ItemNameToID(Challenge.Unlock));
					}

					if (Challenge.UnlockType == "Char")
					{
						NewUnlockData.Add("UnlockChar");
						NewUnlockData.Add(Challenge.Unlock);
					}

					NewUnlockData.Add("Challenge:" + _ChallengeName);

					UnlockManager.NewUnlocks.Add(NewUnlockData.ToArray());

					break;
				}
			}
		}
	}

	/// <summary>
	/// The first call stores the value as given; later calls add int or float values to the stored
	/// value and overwrite booleans; other types are ignored once the key exists.
	/// </summary>
	public static void AddState(string _Challenge, object _State)
	{
		if (!ChallState.Contains (_Challenge))
		{
			ChallState.Add (_Challenge, _State);
		}
		else
		{
			if (_State.GetType ().ToString () == "System.Single") 
			{
				ChallState[_Challenge] = (float)ChallState[_Challenge] + (float)_State;
			}
			if (_State.GetType ().ToString () == "System.Int32") 
			{
				ChallState[_Challenge] = (int)ChallState[_Challenge] + (int)_State;
			}
			if (_State.GetType ().ToString () == "System.Boolean") 
			{
				ChallState[_Challenge] = (bool)_State;
			}
		}
	}

	/// <summary>
	/// Same as AddState but it overwrites the stored value instead of adding to it.
	/// </summary>
	public static void SetState(string _Challenge, object _State)
	{
		if (!ChallState.Contains (_Challenge))
		{
			ChallState.Add (_Challenge, _State);
		}
		else 
		{
			if (_State.GetType ().ToString () == "System.Single") 
			{
				ChallState[_Challenge] = (float)_State;
			}
			if (_State.GetType ().ToString () == "System.Int32") 
			{
				ChallState[_Challenge] = (int)_State;
			}
			if (_State.GetType ().ToString () == "System.Boolean") 
			{
				ChallState[_Challenge] = (bool)_State;
			}
		}
	}

	public static void SetStompChallenge()
	{
		// A missing key reads as the starting total, so the first stomp stores 499.
		PlayerPrefs.SetInt ("StompChallenge", PlayerPrefs.GetInt ("StompChallenge", 500) - 1);
	}

	public static void SetKill1000Challenge()
	{
		PlayerPrefs.SetInt ("Kill1000Challenge", PlayerPrefs.GetInt ("Kill1000Challenge", 1000) - 1);
	}

	public static void SetDie50TimesChallenge()
	{
		PlayerPrefs.SetInt ("Die50TimesChallenge", PlayerPrefs.GetInt ("Die50TimesChallenge", 50) - 1);
	}
}
