/*
 * Networked player. Start adds the player to MainNetwork.PlayersComponents. For the owning client,
 * it also records the player as MainNetwork's own player and seeds any missing room properties
 * keyed by view ID plus name (Coins, Health, HealthMax, Bombs). Each Update rereads the current
 * LevelSettings and Health, applies any jump push through MyCharController, and eases the squash
 * effect back to zero. RPCs set colour, skin, squeeze and jump push, and TakeDmg lowers the Health
 * property by one.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	Transform _Transform;
	PhotonView _PhotonView;
	MyCharController _MyCharController;

	public int LocalPlayer;

	public Color _Color = Color.white;
	public float _HSV_Value;

	public Transform _Animation_Pivot;
	public int _Character;
	public Renderer _Animation_Renderer;

	public TextMesh PlayerName;

	public float CurrentlyPickingUpItem;
	public ParticleSystem ItemPickupParticles;

	public bool SetInitialItemCD;
	public int ActiveItemCooldown;
	public int ActiveItemCooldownMax;

	public float Hit;
	public AudioSource Audio_Hit;
	public AudioSource Audio_HitB;

	public PlayerStats _PlayerStats = new PlayerStats();
	public LevelSettings Current_LevelSettings;

	Vector3 JumpPush;
	float Squeeze;

	void Start ()
	{
		_Transform = transform;
		_PhotonView = GetComponent<PhotonView>();
		_MyCharController = GetComponent<MyCharController>();

		MyFunctions.PlayerComponents _PlayerComponents = new MyFunctions.PlayerComponents();
		_PlayerComponents._Transform = _Transform;
		_PlayerComponents._PhotonView = _PhotonView;
		_PlayerComponents._Player = this;
		MainNetwork.PlayersComponents.Add(_PlayerComponents);

		// Repeat wraps the hue into 0..1, so 1.25 becomes 0.25.
		_Color = Color.HSVToRGB(Mathf.Repeat(_HSV_Value, 1), 1, 1);

		if(_PhotonView.isMine)
		{
			MainNetwork.MyPlayer = _Transform;
			MainNetwork.MyPlayerScript = this;
			MainNetwork.MyPlayerPhotonView = _PhotonView;

			ExitGames.Client.Photon.Hashtable _RoomProperties = new ExitGames.Client.Photon.Hashtable();
			SeedRoomProperty(_RoomProperties, "Coins", 0);
			SeedRoomProperty(_RoomProperties, "Health", 3);
			SeedRoomProperty(_RoomProperties, "HealthMax", 3);
			SeedRoomProperty(_RoomProperties, "Bombs", 1);
			PhotonNetwork.room.SetCustomProperties(_RoomProperties);
		}

		UpdateStats();
	}

	void SeedRoomProperty(ExitGames.Client.Photon.Hashtable _RoomProperties, string Key, int Value)
	{
		// Keys join the view ID and the stat name, for example 1001Health. A key that already
		// exists keeps its value.
		if(!PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID.ToString() + Key))
		{
			_RoomProperties.Add(_PhotonView.viewID.ToString() + Key, Value);
		}
	}

	void Update ()
	{
		UpdateStats();

		Hit = Hit - Time.deltaTime;

		if(JumpPush != Vector3.zero)
		{
			_MyCharController.Move(JumpPush * Time.deltaTime);
			// The push moves the controller before it decays, so the first frame uses the full
			// push. It then shrinks by 100 units per second, so a push of 50 lasts 0.5 s.
			JumpPush = Vector3.MoveTowards(JumpPush, Vector3.zero, 100 * Time.deltaTime);
		}

		Squeeze = Mathf.Lerp(Squeeze, 0, 8 * Time.deltaTime);
		// Squeeze widens x and shortens y by 15% of its value, so Squeeze 1 gives (1.15, 0.85, 1).
		// Each frame moves Squeeze 8×deltaTime of the way toward 0.
		_Animation_Pivot.localScale = new Vector3(1 + Squeeze * 0.15f, 1 - Squeeze * 0.15f, 1);
	}

	void UpdateStats()
	{
		// Uses the same key formula as LevelSettings.Awake; the result is null when no room is
		// registered at that depth.
		Current_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(_Transform.position.z / 100) * 100];

		if(PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID.ToString() + "Health"))
		{
			_PlayerStats.Health = (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "Health"];
		}
	}

	public void TakeDmg()
	{
		// Needs the Health key to exist already; the owning client seeds it in Start.
		int Health = (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID.ToString() + "Health"];
		// Health already at 0 takes no further damage.
		if(Health <= 0)
		{
			return;
		}

		Health = Health - 1;
		ExitGames.Client.Photon.Hashtable _RoomProperties = new ExitGames.Client.Photon.Hashtable();
		_RoomProperties.Add(_PhotonView.viewID.ToString() + "Health", Health);
		PhotonNetwork.room.SetCustomProperties(_RoomProperties);
		_PlayerStats.Health = Health;

		// Only the step from 1 to 0 counts toward the death challenge.
		if(Health == 0)
		{
			ChallengesManager.SetDie50TimesChallenge();
		}
	}

	[PunRPC]
	void DoSetColor(float HSV_Value)
	{
		_HSV_Value = HSV_Value;
		_Color = Color.HSVToRGB(Mathf.Repeat(HSV_Value, 1), 1, 1);
	}

	[PunRPC]
	void DoSetSkin(string Skin, float SkinColor, float SkinIntensity)
	{
		Material SkinMaterial = new Material(Resources.Load("Materials/PlayerSkins/" + Skin) as Material);
		SkinMaterial.name = Skin;
		// A SkinColor of exactly 0 means white; any other value is a hue wrapped into 0..1.
		if(SkinColor == 0)
		{
			SkinMaterial.SetColor("_SkinColor", Color.white);
		}
		else
		{
			SkinMaterial.SetColor("_SkinColor", Color.HSVToRGB(Mathf.Repeat(SkinColor, 1), 1, 1));
		}
		SkinMaterial.SetFloat("_SkinIntensity", SkinIntensity);

		// Renderer.materials returns a copy of the array, so it must be assigned back for slot 0
		// to change.
		Material[] Materials = _Animation_Renderer.materials;
		Materials[0] = SkinMaterial;
		_Animation_Renderer.materials = Materials;
	}

	[PunRPC]
	void DoSqueeze(float Amount)
	{
		Squeeze = Amount;
	}

	[PunRPC]
	void InitJump(Vector3 Push)
	{
		JumpPush = Push;
	}

	void DoLaserCannon()
	{
		SetActiveItemCooldownMax(6);
	}

	void DoDeath()
	{
		SetActiveItemCooldownMax(12);
	}

	void DoZapper()
	{
		SetActiveItemCooldownMax(4);
	}

	/// <summary>
	/// Only the first call after SetInitialItemCD is set takes effect. For example, DoZapper sets
	/// 4, and a later DoDeath leaves it at 4 until the flag is set again.
	/// </summary>
	void SetActiveItemCooldownMax(int CooldownMax)
	{
		if(SetInitialItemCD)
		{
			ActiveItemCooldownMax = CooldownMax;
			SetInitialItemCD = false;
		}
	}
}
