/*
 * Runs an appearance station in the hub. When a local player stands close, it takes them over,
 * orbits them around the station and shows a TextMesh menu for player color, skin, skin color and
 * skin intensity, sending each change to all clients by RPC. MainNetwork.DoCustomize and
 * DoCustomizeWhat let only one player customize at a time. Start loads the skin materials and the
 * saved unlocked-skin list. Update rebuilds the rich-text menu every frame while it is open;
 * otherwise it shows a short label and resets the menu state for the next session.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hub_Appearance : MonoBehaviour
{
	PhotonView _PhotonView;

	Transform _Transform;

	public Transform IconPivot;
	public Renderer[] Icons_Renderer;
	Hub_Icon IconScript;

	public TextMesh _TextMesh;

	int Select;
	/// <summary>
	/// Edge detector for stick input: after a step, nothing else moves until the move direction
	/// returns to zero.
	/// </summary>
	bool ResetDir;

	int SkinSelected;
	List<string> UnlockedSkins = new List<string>();
	List<string> RecentlyUnlockedSkins = new List<string>();
	/// <summary>
	/// Set while the menu is open so the recent-unlock flags are cleared once, after it closes.
	/// </summary>
	bool ClearRecentUnlocks;
	/// <summary>
	/// SkinColor and SkinIntensity use -99 as a marker meaning the current material values are read
	/// at the next character check.
	/// </summary>
	float SkinColor;
	float SkinIntensity = 1;
	/// <summary>
	/// Time of the last close or portal use; entering the menu needs one second to have passed
	/// since then.
	/// </summary>
	float LastTimeUsed;

	string CharName = string.Empty;
	int Progress;

	void Start ()
	{
		_PhotonView = GetComponent<PhotonView>();

		_Transform = transform;

		IconScript = IconPivot.GetComponent<Hub_Icon>();

		gameObject.name = "Hub_Appearance";

		RecentlyUnlockedSkins = new List<string>();
		List<Object> Skins = new List<Object>(Resources.LoadAll("Materials/PlayerSkins", typeof(Material)));
		List<string> SkinsNameList = new List<string>();

		foreach(Object _Object in Skins)
		{
			// Skins flagged in PlayerPrefs are shown as new until the menu has been opened and
			// closed.
			if(PlayerPrefs.GetInt("NewUnlockedSkin" + _Object.name) == 1)
			{
				RecentlyUnlockedSkins.Add(_Object.name);
			}

			SkinsNameList.Add(_Object.name);
		}

		UnlockedSkins = ES3.Load<List<string>>("UnlockedSkins", MainNetwork._ES3Settings);

		// Drops saved names that have no matching material, stepping i back so the next item isn't
		// skipped; the filtered list is then saved.
		for(int i = 0; i < UnlockedSkins.Count; i++)
		{
			if(!SkinsNameList.Contains(UnlockedSkins[i]))
			{
				UnlockedSkins.RemoveAt(i);
				i--;
			}
		}

		ES3.Save<List<string>>("UnlockedSkins", UnlockedSkins, MainNetwork._ES3Settings);

		// Counts unlocks beyond the first skin: 5 of 9 unlocked gives 100 * 4 / 8 = 50.
		Progress = Mathf.RoundToInt(100f * (UnlockedSkins.Count - 1) / (Skins.Count - 1));

		LevelMaster.LevelObjects.Add(gameObject);
	}

	void Update ()
	{
		if(Portal_Boss.PlayerIsPorting)
		{
			LastTimeUsed = Time.time;
		}

		for(int i = 0; i < Icons_Renderer.Length; i++)
		{
			// Hue cycles once about every 16.7 seconds, with the icons a third of the wheel apart.
			Icons_Renderer[i].material.color = Color.HSVToRGB(Mathf.Repeat(Time.time * 0.06f + i * 0.33f, 1), 1, 0.85f);
		}

		if(MainNetwork.DoCustomize == null && Time.time - LastTimeUsed > 1)
		{
			foreach(MyFunctions.PlayerComponents Item in MainNetwork.PlayersComponents)
			{
				// The first owned player within 5 units in z and 2 units in the plane claims the
				// station. ResetDir is set so a stick that is already held doesn't move the
				// selection at once.
				if(Mathf.Abs(Item._Transform.position.z - _Transform.position.z) < 5 && Item._PhotonView.isMine && Vector2.Distance(_Transform.position, Item._Transform.position) < 2)
				{
					MainNetwork.DoCustomize = Item._Transform;
					MainNetwork.DoCustomizeWhat = gameObject.name;
					ResetDir = true;
					break;
				}
			}
		}

		if(MainNetwork.DoCustomize != null && MainNetwork.DoCustomizeWhat == gameObject.name)
		{
			// Pulls the player toward a point 1.4 units out that circles the station once every 2
			// seconds.
			MainNetwork.DoCustomize.position = Vector3.Lerp(MainNetwork.DoCustomize.position, _Transform.position + Quaternion.Euler(0, 0, 360f * Mathf.Repeat(Time.time * 0.5f, 1)) * Vector3.right * 1.4f, 8 * Time.deltaTime);

			IconScript.SpeedLerp = Mathf.Lerp(IconScript.SpeedLerp, 1, 15 * Time.deltaTime);

			Player _Player = MainNetwork.DoCustomize.GetComponent<Player>();



			if(ResetDir && MyInputManager.Input_MoveDir[_Player.LocalPlayer] == Vector2.zero)
			{
				ResetDir = false;
			}
			if(!ResetDir)
			{
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].y < 0)
				{
					// Select has no upper clamp here; stepping down past Close to 5 closes the
					// menu below.
					Select = Select + 1;
					ResetDir = true;
				}
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].y > 0)
				{
					Select = Select - 1;
					if(Select <= 0)
					{
						Select = 0;
					}
					ResetDir = true;
				}
			}

			string Text = string.Empty;



			ClearRecentUnlocks = true;
			Text = Text + "<size=18><color=#20FF46FF>";
			foreach(string SkinName in RecentlyUnlockedSkins)
			{
				Text = Text + "+ '" + SkinName + "'";
				Text = Text + "\n";
			}
			Text = Text + "</color></size>";



			Text = Text + "\n";
			Text = Text + "<size=4>\n</size>";

			Text = Text + "<size=30><color=#" + ColorUtility.ToHtmlStringRGB(_Player._Color) + ">" + _Player.gameObject.name + "</color></size>";

			Text = Text + "<size=38>\n</size>";

			if(Select == 0 && !ResetDir)
			{
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x < 0)
				{
					_Player._HSV_Value = _Player._HSV_Value - 0.05f;
					_Player.GetComponent<PhotonView>().RPC("DoSetColor", PhotonTargets.All, _Player._HSV_Value);
					ResetDir = true;
				}
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x > 0)
				{
					_Player._HSV_Value = _Player._HSV_Value + 0.05f;
					_Player.GetComponent<PhotonView>().RPC("DoSetColor", PhotonTargets.All, _Player._HSV_Value);
					ResetDir = true;
				}
			}
			// Rounds to two decimals, then to a multiple of 0.05, so 0.37 becomes 0.35. The RPC
			// above sends the value before this rounding.
			_Player._HSV_Value = RoundToNearestHalf(Mathf.Round(_Player._HSV_Value * 100) / 100);
			Text = Text + "<size=25>";
			if(Select == 0)
			{
				Text = Text + "<color=#F9F9F9FF>" + "[ ";
			}
			Text = Text + "< Color: " + _Player._HSV_Value + " >";
			if(Select == 0)
			{
				Text = Text + " ]" + "</color>";
			}
			Text = Text + "</size>";



			Text = Text + "\n";
			Text = Text + "<size=8>\n</size>";

			// True on the first menu frame, since CharName is cleared while the menu is closed,
			// and whenever the character index changes.
			if(CharName != _Player._Animation_Pivot.GetChild(_Player._Character).gameObject.name)
			{
				CharName = _Player._Animation_Pivot.GetChild(_Player._Character).gameObject.name;

				int FloorLevel = ES3.Load<int>(CharName + "Level_V2", 0, MainNetwork._ES3Settings);

				SkinSelected = 0;
				// Finds the unlocked skin whose name matches the current material name without the
				// " (Instance)" suffix; setting i to 99999 ends the loop, and no match leaves
				// index 0.
				for(int i = 0; i < UnlockedSkins.Count; i++)
				{
					if(_Player._Animation_Renderer.materials[0].name.Replace(" (Instance)", string.Empty) == UnlockedSkins[i])
					{
						SkinSelected = i;
						i = 99999;
					}
				}

				// On the first check of a session, the -99 marker reads the material's current hue
				// and intensity; on a later character switch they reset to 0 and 1.
				if(SkinColor <= -99)
				{
					float H;
					float S;
					float V;
					Color.RGBToHSV(_Player._Animation_Renderer.materials[0].GetColor("_SkinColor"), out H, out S, out V);
					SkinColor = H;
				}
				else
				{
					SkinColor = 0;
				}

				if(SkinIntensity <= -99)
				{
					SkinIntensity = _Player._Animation_Renderer.materials[0].GetFloat("_SkinIntensity");
				}
				else
				{
					SkinIntensity = 1;
				}

				_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, UnlockedSkins[SkinSelected], SkinColor, SkinIntensity);
			}
			if(Select == 1 && !ResetDir)
			{
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x < 0)
				{
					// Skin selection wraps both ways and resets skin color and intensity to their
					// defaults.
					SkinSelected = SkinSelected - 1;
					if(SkinSelected < 0)
					{
						SkinSelected = UnlockedSkins.Count - 1;
					}

					SkinColor = 0;
					SkinIntensity = 1;
					_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, UnlockedSkins[SkinSelected], SkinColor, SkinIntensity);

					ResetDir = true;
				}
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x > 0)
				{
					SkinSelected = SkinSelected + 1;
					if(SkinSelected >= UnlockedSkins.Count)
					{
						SkinSelected = 0;
					}

					SkinColor = 0;
					SkinIntensity = 1;
					_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, UnlockedSkins[SkinSelected], SkinColor, SkinIntensity);

					ResetDir = true;
				}
			}
			Text = Text + "<size=25>";
			if(Select == 1)
			{
				Text = Text + "<color=#F9F9F9FF>" + "[ ";
			}
			Text = Text + "< Skin: " + UnlockedSkins[SkinSelected] + " >";
			if(Select == 1)
			{
				Text = Text + " ]" + "</color>";
			}
			Text = Text + "</size>";



			Text = Text + "\n";
			Text = Text + "<size=4>\n</size>";

			if(Select == 2 && !ResetDir)
			{
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x < 0)
				{
					SkinColor = SkinColor - 0.05f;
					_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, UnlockedSkins[SkinSelected], SkinColor, SkinIntensity);
					ResetDir = true;
				}
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x > 0)
				{
					SkinColor = SkinColor + 0.05f;
					_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, UnlockedSkins[SkinSelected], SkinColor, SkinIntensity);
					ResetDir = true;
				}
			}
			// Skin color steps by 0.05 with no clamp, while intensity below is clamped to -5..5. A
			// skin color of 0 is shown as White.
			SkinColor = RoundToNearestHalf(Mathf.Round(SkinColor * 100) / 100);
			// The Default skin greys out the skin color and intensity lines and shows N/A in place
			// of their values.
			if(UnlockedSkins[SkinSelected] == "Default")
			{
				Text = Text + "<color=#7E7E7EC9>";
			}
			Text = Text + "<size=25>";
			if(Select == 2)
			{
				Text = Text + "<color=#F9F9F9FF>" + "[ ";
			}
			if(UnlockedSkins[SkinSelected] != "Default")
			{
				if(SkinColor != 0)
				{
					Text = Text + "< Skin Color: " + SkinColor + " >";
				}
				else
				{
					Text = Text + "< Skin Color: White >";
				}
			}
			else
			{
				Text = Text + "< Skin Color: N/A >";
			}
			if(Select == 2)
			{
				Text = Text + " ]" + "</color>";
			}
			Text = Text + "</size>";
			if(UnlockedSkins[SkinSelected] == "Default")
			{
				Text = Text + "</color>";
			}



			Text = Text + "\n";
			Text = Text + "<size=4>\n</size>";

			if(Select == 3 && !ResetDir)
			{
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x < 0)
				{
					SkinIntensity = SkinIntensity - 0.05f;
					_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, UnlockedSkins[SkinSelected], SkinColor, SkinIntensity);
					ResetDir = true;
				}
				if(MyInputManager.Input_MoveDir[_Player.LocalPlayer].x > 0)
				{
					SkinIntensity = SkinIntensity + 0.05f;
					_Player.GetComponent<PhotonView>().RPC("DoSetSkin", PhotonTargets.All, UnlockedSkins[SkinSelected], SkinColor, SkinIntensity);
					ResetDir = true;
				}
			}
			SkinIntensity = Mathf.Clamp(RoundToNearestHalf(Mathf.Round(SkinIntensity * 100) / 100), -5, 5);
			if(UnlockedSkins[SkinSelected] == "Default")
			{
				Text = Text + "<color=#7E7E7EC9>";
			}
			Text = Text + "<size=25>";
			if(Select == 3)
			{
				Text = Text + "<color=#F9F9F9FF>" + "[ ";
			}
			if(UnlockedSkins[SkinSelected] != "Default")
			{
				Text = Text + "< Skin Intensity: " + SkinIntensity + " >";
			}
			else
			{
				Text = Text + "< Skin Intensity: N/A >";
			}
			if(Select == 3)
			{
				Text = Text + " ]" + "</color>";
			}
			Text = Text + "</size>";
			if(UnlockedSkins[SkinSelected] == "Default")
			{
				Text = Text + "</color>";
			}



			Text = Text + "\n";
			Text = Text + "<size=8>\n</size>";

			Text = Text + "<size=30>";
			if(Select == 4)
			{
				Text = Text + "<color=#F9F9F9FF>" + "[ ";
			}
			Text = Text + "Close";
			if(Select == 4)
			{
				Text = Text + " ]" + "</color>";
			}
			Text = Text + "</size>";

			// Confirming on Close, or stepping down past it, releases the player; LastTimeUsed
			// then blocks reclaiming the station for one second.
			if((InputAccept(_Player.LocalPlayer) && Select == 4) || Select == 5)
			{
				LastTimeUsed = Time.time;
				MainNetwork.DoCustomize = null;
			}

			Text = Text + "\n";
			Text = Text + "<size=8>\n</size>";

			Text = Text + "<size=20><color=#333333CA>" + "--------" + "</color></size>";
			Text = Text + "\n";
			Text = Text + "<size=20><color=#E1E1E1FF>Appearance</color></size>";



			_TextMesh.fontSize = 1;
			_TextMesh.text = Text;
		}
		else
		{
			_TextMesh.fontSize = 1;
			string Text = string.Empty;
			if(RecentlyUnlockedSkins.Count > 0)
			{
				// Pulses from 30% to fully green and back over a 2-second cycle.
				Text = Text + "<size=18><color=#" + ColorUtility.ToHtmlStringRGB(Color.Lerp(Color.white, Color.green, 0.3f + Mathf.PingPong(Time.time, 1) * 0.7f)) + ">";
				Text = Text + "New Unlocks!";
				Text = Text + "</color></size>";
				Text = Text + "\n";
				Text = Text + "<size=8>\n</size>";
			}
			else
			{
				Text = Text + "<size=20><color=#00FF0C74>" + Progress + "%" + "</color></size>";
				Text = Text + "\n";
				Text = Text + "<size=5>\n</size>";
			}
			Text = Text + "<size=20>" + "Appearance" + "</size>";
			_TextMesh.text = Text;



			// Runs once after a session closes, clearing the PlayerPrefs flags so these skins stop
			// showing as new.
			if(ClearRecentUnlocks)
			{
				ClearRecentUnlocks = false;
				foreach(string SkinName in RecentlyUnlockedSkins)
				{
					PlayerPrefs.SetInt("NewUnlockedSkin" + SkinName, 0);
				}
				RecentlyUnlockedSkins.Clear();
			}



			IconScript.SpeedLerp = Mathf.Lerp(IconScript.SpeedLerp, 0, 4 * Time.deltaTime);

			// Resetting these makes the next session read the player's current skin again and
			// start on the top row.
			CharName = string.Empty;
			SkinColor = -99;
			SkinIntensity = -99;
			Select = 0;
		}
	}

	public float RoundToNearestHalf(float A)
	{
		// Snaps to the nearest multiple of 0.05: 1.23 * 20 = 24.6, which rounds to 25, and 25 *
		// 0.05 gives 1.25.
		return Mathf.Round(A * 10 * 2) * 0.5f / 10;
	}

	bool InputAccept(int LocalPlayer)
	{
		// Accepts the confirm input, the Return key, or jump when the player's input type is 1.
		return MyInputManager.Input_ConfirmDown[LocalPlayer] || Input.GetKeyDown(KeyCode.Return) || (MyInputManager.PlayerInputType[LocalPlayer] == 1 && MyInputManager.Input_JumpDown[LocalPlayer]);
	}
}
