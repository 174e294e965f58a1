/*
 * Drives one networked item pickup in a Unity scene using Photon. Start reads Key:Value strings
 * from the view's instantiation data, looks up the item's ItemList entry, and builds the icon,
 * outline rings, and the stat, cost and lock labels. Each Update, the owning client moves the item
 * and decides who picks it up: it keeps the item apart from other items, holds it at hover height
 * and pulls it toward a spawn point or portal. Every client animates the icon through the integer
 * state field. Pickup then runs as RPCs: PickedUp starts the fly-to-player animation everywhere,
 * the picker's client writes inventory, coin, health and synergy changes to room properties in one
 * batch, and Received has the master destroy the item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;


/// <summary>
/// Network-synced item component; its GameObject must carry a PhotonView, a SphereCollider and a
/// MyCharController, all fetched in Start.
/// </summary>
public class ItemNew : MonoBehaviour {


	/// <summary>
	/// -1 lets any player take the item; any other value is a PhotonView ID, and only that view may
	/// take it. It is reset to -1 through SetOnlyForPlayerID once LockedTimer runs out.
	/// </summary>
	public int OnlyForPlayerID = -1;
	/// <summary>
	/// Seconds left on the player lock, counted down only by the owner and streamed to the others.
	/// The label shows the name alone at -1, the name plus rounded-up seconds while above 0, and
	/// nothing for any other value.
	/// </summary>
	public float LockedTimer = -1;
	/// <summary>
	/// Overwritten in Start from the ItemList entry; selects the outline colour and some size and
	/// spacing limits.
	/// </summary>
	public int Rarity = -1;

	public int ItemID;
	public int Cost;
	public bool IsHidden;
	public bool IsDisabled;


	/// <summary>
	/// True only while a LockedTimer came with the instantiation data and has not yet been released
	/// to everyone.
	/// </summary>
	bool HasLockedTimer;
	bool RandomItem;
	public bool DestroyOtherItems;
	public bool TwitchVote;
	public string TwitchCurrentVotes = string.Empty;
	public string TwitchBitsBy = string.Empty;


	MyCharController _MyCharController;
	PhotonView _PhotonView;
	LevelSettings _LevelSettings;
	Transform _Transform;

	public Transform Icon_Transform;
	Renderer Icon_Renderer;
	public Renderer Icon_ShinyEff;
	/// <summary>
	/// Target height of the icon during the drop-in animation of state 0; it falls from 8 to 0.5.
	/// </summary>
	float Icon_val = 8;
	Color _Color;
	public Transform IconHidden_Transform;
	Renderer IconHidden_Renderer;
	public Texture IconHidden_Question;
	public Texture IconHidden_Locked;
	Vector3 IconStartPos = Vector3.zero;

	/// <summary>
	/// Time.time of the last DoOpen; pickup of a just-opened item waits 0.5 s after it.
	/// </summary>
	float ItemOpenedTime;


	public Transform ItemBlingEffect_Transform;
	Renderer ItemBlingEffect_Renderer;

	float ItemBlingEffect_StartTime;
	public Material OutlineMat;

	public ParticleSystem ItemParticles;
	Transform ItemParticles_Transform;

	public Transform StatText_Transform;
	Renderer StatText_Renderer;
	/// <summary>
	/// Scale at which the stat text fits its width limit; used instead of 0.5 while other items are
	/// close.
	/// </summary>
	Vector3 StatText_Small;

	float OtherItemsNearbyTimer;
	bool OtherItemsNearby;


	public Transform CostText_Transform;
	Renderer CostText_Renderer;


	public Transform LockedText_Transform;
	Renderer LockedText_Renderer;
	TextMesh LockedText_TextMesh;

	string LockedText = string.Empty;

	SphereCollider ItemPushColl;
	Collider[] CollidersAround = new Collider[25];
	int CollidersAround_Count;
	int numb_CollidersAround;
	/// <summary>
	/// Seconds after spawn before any pickup or opening can start.
	/// </summary>
	float PickupDelay = 1;

	public AudioSource Audio_ItemHidden;

	/// <summary>
	/// Spawn depth; selects the LevelSettings entry and is passed to ShopOwner as the bought-item
	/// marker.
	/// </summary>
	float Zpos;

	Vector3 NewPosToLerp;



	/// <summary>
	/// Animation and pickup phase: 0 icon drop-in, 1 idle and takeable, 99 pickup or opening
	/// requested by the owner, 10 rising over the picker, 11 flying to the picker, 12 finished.
	/// Values 1 to 11 keep the labels bobbing, and OnDestroy treats 10 and above as picked up.
	/// </summary>
	public int state;
	public static float LastTimePickUp;
	/// <summary>
	/// Pickup animation progress: counts down from 0.7 in state 10, then up from 0 to 1 in state
	/// 11.
	/// </summary>
	float Pickup_val = 1;

	float Icon_rot;

	/// <summary>
	/// Random phase offset in 0..1, so nearby items do not pulse and bob in step.
	/// </summary>
	float rndCol;

	/// <summary>
	/// PhotonView ID and transform of the picker, both set by PickedUp.
	/// </summary>
	int PickedUpByPlayerID;
	Transform PickedUpBy;
	Vector3 FlyToPlayerStartPos;

	Vector3 StartPos;

	public Transform MoveInterpTransform;

	/// <summary>
	/// Set once the corrupt-data check in Update has finished for this item; items that are not
	/// corrupt set it on their first frame.
	/// </summary>
	public bool CorruptItem_ResetStats;

	/// <summary>
	/// Builds the item once, in a fixed order. Instantiation data comes first because ItemID, Cost,
	/// the lock and the hidden flag feed every later step. Then come the LevelSettings lookup,
	/// icon, outlines and labels, and for rarity 20 the synergy preview.
	/// </summary>
	void Start() {
		
		

		_PhotonView = GetComponent<PhotonView> ();



		// Each entry is a string of the form Key:Value, with the value after the first colon;
		// flags such as IsHidden need no value. For example, Cost:15 sets Cost to 15, and
		// IconStartPos:1|2|3 gives the vector (1,2,3).
		if (_PhotonView.instantiationData != null) {
			if (_PhotonView.instantiationData.Length > 0) {
				
				foreach (object data in _PhotonView.instantiationData) {

					if (data.GetType ().ToString () == "System.String") {
						if (((string)data).StartsWith ("ItemID")) {
							ItemID = int.Parse (((string)data).Split(new char[]{':'})[1]);
						}
						if (((string)data).StartsWith ("Cost")) {
							Cost = int.Parse (((string)data).Split(new char[]{':'})[1]);
						}
						if (((string)data).StartsWith ("OnlyForPlayerID")) {
							OnlyForPlayerID = int.Parse (((string)data).Split(new char[]{':'})[1]);
						}
						if (((string)data).StartsWith ("IsHidden")) {
							IsHidden = true;
						}
						// Parsed as an integer although the field is a float; its presence also
						// arms HasLockedTimer.
						if (((string)data).StartsWith ("LockedTimer")) {
							LockedTimer = int.Parse (((string)data).Split(new char[]{':'})[1]);
							HasLockedTimer = true;
						}
						if (((string)data).StartsWith ("IconStartPos")) {
							IconStartPos = new Vector3 (
								float.Parse (((string)data).Split (new char[] { ':' }) [1].Split (new char[] { '|' }) [0]),
								float.Parse (((string)data).Split (new char[] { ':' }) [1].Split (new char[] { '|' }) [1]),
								float.Parse (((string)data).Split (new char[] { ':' }) [1].Split (new char[] { '|' }) [2]));
						}
						if (((string)data).StartsWith ("DestroyOtherItems")) {
							DestroyOtherItems = true;
						}
						// Vote items ignore any player lock.
						if (((string)data).StartsWith ("TwitchVote")) {
							TwitchVote = true;
							OnlyForPlayerID = -1;
						}
						if (((string)data).StartsWith ("TwitchBits")) {
							TwitchBitsBy = ((string)data).Split(new char[]{':'})[1];
						}
					}

				}



			}
		}

		_Transform = transform;
		Zpos = _Transform.position.z;

		// Levels are keyed by depth rounded to the nearest hundred: a z of 298 gives 2.98, rounds
		// to 3, so the key is 300. The item counts itself into that level here and out again in
		// OnDestroy.
		_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash [Mathf.RoundToInt (Zpos / 100) * 100];
		_LevelSettings.ItemsCount++;

		NewPosToLerp = _Transform.position;
		StartPos = _Transform.position;


		// Registered so that DestroyOtherItems and the shop check in PickedUp can find level
		// objects by name and depth.
		LevelMaster.LevelObjects.Add (gameObject);

		ItemPushColl = GetComponent<SphereCollider> ();
		_MyCharController = GetComponent<MyCharController> ();

		Rarity = (int)ItemList.Items [ItemID] ["Rarity"];

		Icon_Renderer = Icon_Transform.GetComponent<Renderer> ();
		Icon_Renderer.materials [0].mainTexture = (Texture)ItemList.Items [ItemID] ["IconTex"];
		Icon_ShinyEff.material.mainTexture = (Texture)ItemList.Items [ItemID] ["IconTex"];

		Icon_Transform.localPosition = new Vector3 (0, 0, -1);

		if (IconStartPos != Vector3.zero) {
			Icon_Transform.position = IconStartPos;
		}

		// Width follows the texture's aspect ratio at a height of 5; a 64x32 texture gives a scale
		// of 10 by 5.
		Icon_Transform.localScale = 
			new Vector3 (
				5 * ((Icon_Renderer.material.mainTexture.width * 1f) / (Icon_Renderer.material.mainTexture.height * 1f)),
				5,
				1);

		// Rarity codes without a branch here leave _Color at its default value.
		if (Rarity == 0)
			_Color = new Color (174/255f, (190f/2.5f/255f)*3f, 203/255f)*0.9f;
		if (Rarity == 1)
			_Color = new Color (0 / 255f, 200 / 255f, 17 / 255f);
		if (Rarity == 2)
			_Color = new Color (1, 0, 0);
		if (Rarity == 10)
			_Color = new Color (216 / 255f, 112 / 255f, 0);
		if (Rarity == 20)
			_Color = new Color (209 / 255f, 0 / 255f, 1);
		if (Rarity == 999)
			_Color = new Color (121 / 255f, 79 / 255f, 1);
		
		Material newOutlineMat = null;


		// Sixteen copies of the icon form a dark ring, each 0.25 units out at 22.5-degree steps
		// and 0.1 behind. The first copy makes one new material and the rest share it through
		// sharedMaterial.
		for (int i = 16; i > 0; i--) {
			GameObject newOutline = GameObject.Instantiate (Icon_Transform.gameObject, Icon_Transform.position, Quaternion.identity);

			newOutline.transform.parent = Icon_Transform;
			newOutline.transform.position = Icon_Transform.position + Quaternion.Euler (0, 0, 360 * (i / 16f)) * Vector3.up * 0.25f + Vector3.forward * 0.1f;


			if (!newOutlineMat) {
				
				newOutline.GetComponent<Renderer> ().material.shader = Shader.Find ("LinoUnlit");
				newOutline.GetComponent<Renderer> ().material.SetTexture ("_MainTexture", Icon_Renderer.materials [0].mainTexture);
				newOutline.GetComponent<Renderer> ().material.color = new Color (0.14f, 0.14f, 0.14f, 1);
				newOutlineMat = newOutline.GetComponent<Renderer> ().material;

			} else {

				newOutline.GetComponent<Renderer> ().sharedMaterial = newOutlineMat;

			}



			// Instantiate copies the icon's children too, including outline copies already
			// parented to it, so each new copy is emptied. DestroyImmediate is needed because a
			// deferred Destroy would never lower childCount and the loop would not end.
			while (newOutline.transform.childCount > 0) {
				DestroyImmediate (newOutline.transform.GetChild (0).gameObject);
			}

		}
		
		// Cleared so the second ring builds its own coloured material instead of reusing the dark
		// one.
		newOutlineMat = null;

		// A wider ring at 0.4 units and 0.2 behind, in the rarity colour; rarity 0 gets only the
		// dark ring.
		if (Rarity > 0) {
			for (int i = 16; i > 0; i--) {
				GameObject newOutline = GameObject.Instantiate (Icon_Transform.gameObject, Icon_Transform.position, Quaternion.identity);


				newOutline.transform.parent = Icon_Transform;
				newOutline.transform.position = Icon_Transform.position + Quaternion.Euler (0, 0, 360 * (i / 16f)) * Vector3.up * 0.4f + Vector3.forward * 0.2f;


				if (!newOutlineMat) {

					newOutline.GetComponent<Renderer> ().material.shader = Shader.Find ("LinoUnlit");
					newOutline.GetComponent<Renderer> ().material.SetTexture ("_MainTexture", Icon_Renderer.materials [0].mainTexture);
					newOutline.GetComponent<Renderer> ().material.color = _Color;
					newOutlineMat = newOutline.GetComponent<Renderer> ().material;
				} else {

					newOutline.GetComponent<Renderer> ().sharedMaterial = newOutlineMat;

				}

				while (newOutline.transform.childCount > 0) {
					DestroyImmediate (newOutline.transform.GetChild (0).gameObject);
				}

			}
		}



		IconHidden_Renderer = IconHidden_Transform.GetComponent<Renderer> ();
		if (!IsHidden) {
			IconHidden_Renderer.enabled = false;
		}
		if (IsHidden) {
			IconHidden_Renderer.material.mainTexture = IconHidden_Question;

			// Width is divided by the icon's x scale: with an icon scale of 5, x becomes 4/5*1.2 =
			// 0.96.
			IconHidden_Transform.localScale = new Vector3 (4/Icon_Transform.localScale.x * 1.2f, 1.2f, 1);

		}

		rndCol = Random.value;

		ItemParticles_Transform = ItemParticles.transform;
		ItemParticles.startColor = Icon_Renderer.material.color;



		StatText_Transform.GetComponent<TextMesh> ().text = ItemList.GetStatText (ItemID, 1.5f, 0);
		StatText_Renderer = StatText_Transform.GetComponent<Renderer> ();
		StatText_Transform.localScale = Vector3.one * 0.5f;

		// Shrinks in 0.002 steps until the rendered text is at most 10 units wide (4.2 for rarity
		// 999). The result is kept in StatText_Small, and the live scale goes back to 0.5.
		while (StatText_Renderer.bounds.size.x > 10) {
			StatText_Transform.localScale = StatText_Transform.localScale - new Vector3 (1, 1, 0) * 0.002f;
		}

		if (Rarity == 999) {
			
			while (StatText_Renderer.bounds.size.x > 4.2f) {
				StatText_Transform.localScale = StatText_Transform.localScale - new Vector3 (1, 1, 0) * 0.002f;
			}

			if (TwitchBitsBy != string.Empty) {
				// XXX in the stat text is replaced by the name read from the TwitchBits data.
				StatText_Transform.GetComponent<TextMesh> ().text = StatText_Transform.GetComponent<TextMesh> ().text.Replace ("XXX", TwitchBitsBy);
			}

		}


		StatText_Small = StatText_Transform.localScale;
		StatText_Transform.localScale = Vector3.one * 0.5f;
		// Stat and cost labels start invisible; Update fades them in while the state is 1.
		StatText_Renderer.material.color = new Color (1, 1, 1, 0);
		CostText_Renderer = CostText_Transform.GetComponent<Renderer> ();
		CostText_Transform.localScale = Vector3.one * 0.5f;
		CostText_Transform.GetComponent<TextMesh> ().text = "<color=#ACACACFF><size=30>Coins x" + Cost.ToString () + "</size></color>";
		CostText_Renderer.material.color = new Color (1, 1, 1, 0);

		// A free item hides its cost label by scaling it to zero.
		if (Cost == 0) {
			CostText_Transform.localScale = Vector3.zero;
		}


		LockedText_Renderer = LockedText_Transform.GetComponent<Renderer> ();
		LockedText_TextMesh = LockedText_Transform.GetComponent<TextMesh> ();
		// When the lock names an existing view, shows that player's name in their colour with 0.3
		// less alpha; otherwise the label is collapsed.
		if ( PhotonView.Find (OnlyForPlayerID) != null) {
			LockedText_Renderer.material.color = new Color (1, 1, 1, 1);
			LockedText_Transform.localScale = Vector3.one * 0.4f;
			LockedText = "<size=50>" + PhotonView.Find (OnlyForPlayerID).GetComponent<Player> ().PlayerName.text + "</size>";
			LockedText_TextMesh.text = LockedText;
			LockedText_Renderer.material.color = PhotonView.Find (OnlyForPlayerID).GetComponent<Player> ()._Color - new Color (0, 0, 0, 0.3f);
		} else {
			LockedText_Transform.localScale = Vector3.zero;
		}



		ItemBlingEffect_Renderer = ItemBlingEffect_Transform.GetComponent<Renderer> ();
		ItemBlingEffect_StartTime = Time.time;

		// Hidden items skip the drop-in and wait in state 1 until opened.
		if (IsHidden)
			state = 1;

		// For a rarity 20 item locked to a player, shows above the stat text the icons of that
		// player's items that share the Synergy named first in this item's SynergyResult.
		if (Rarity == 20 && OnlyForPlayerID >= 0) {
			string SynergyResult_Synergy = (string)(((object[])ItemList.Items [ItemID] ["SynergyResult"]) [0]);
			int SynergyResult_Count = (int)(((object[])ItemList.Items [ItemID] ["SynergyResult"]) [1]);
			List<int> PlayerInventory = new List<int> ();

			// Inventories live in room properties as short arrays under the key <viewID>ItemList.
			if (PhotonNetwork.room.CustomProperties.ContainsKey (OnlyForPlayerID.ToString () + "ItemList")) {
				foreach (short item in (short[])PhotonNetwork.room.CustomProperties [OnlyForPlayerID.ToString () + "ItemList"]) {
					if (ItemList.Items [item].ContainsKey ("Synergy")) {
						if (ItemList.Items [item] ["Synergy"] == SynergyResult_Synergy) {
							PlayerInventory.Add (item);
						}
					}
				}
			}


			List<Transform> NewItemOutlines = new List<Transform> ();
			float ItemOutlinesSize = 0;

			// Each icon is a quad at 0.8 of normal icon size, placed just above the stat text's
			// bounds with its own half height added.
			for (int i = 0; i < PlayerInventory.Count; i++) {
				GameObject NewItemOutline = GameObject.CreatePrimitive (PrimitiveType.Quad);
				Renderer NewItemOutline_Renderer = NewItemOutline.GetComponent<Renderer> ();
				NewItemOutline_Renderer.material = Instantiate (Icon_Renderer.material) as Material;
				NewItemOutline_Renderer.material.color = Color.white * 0.5f;
				NewItemOutline_Renderer.material.mainTexture = (Texture)ItemList.Items [PlayerInventory [i]] ["IconTex"];
				NewItemOutline.transform.parent = _Transform;
				NewItemOutline.transform.localScale = new Vector3 (5 * ((NewItemOutline_Renderer.material.mainTexture.width * 1f) / (NewItemOutline_Renderer.material.mainTexture.height * 1f)), 5, 1) * 0.8f;

				NewItemOutline.transform.parent = StatText_Transform;
				NewItemOutline.transform.position = StatText_Transform.GetComponent<Renderer> ().bounds.center + Vector3.up * StatText_Transform.GetComponent<Renderer> ().bounds.extents.y;
				NewItemOutline.transform.position = NewItemOutline.transform.position + Vector3.up * (NewItemOutline.transform.lossyScale.y * 0.5f);
				NewItemOutlines.Add (NewItemOutline.transform);

				ItemOutlinesSize += NewItemOutline.transform.lossyScale.x + 1;
			}

			// Lays the icons out in a row centred on the text, each taking its width plus 1 unit.
			// With two icons 4 wide, the total is 10, so the centres move by -5+2.5+0 = -2.5 and
			// -5+2.5+5 = 2.5.
			float posx = 0;

			for (int i = 0; i < NewItemOutlines.Count; i++) {
				NewItemOutlines [i].position = NewItemOutlines [i].position - Vector3.right * (ItemOutlinesSize * 0.5f);
				NewItemOutlines [i].position = NewItemOutlines [i].position + Vector3.right * (NewItemOutlines [i].lossyScale.x + 1) * 0.5f;
				NewItemOutlines [i].position = NewItemOutlines [i].position + Vector3.right * posx;
				posx = posx + NewItemOutlines [i].lossyScale.x + 1;
			}


		}
	}

	/// <summary>
	/// Runs on every client. The owner branch moves the item and decides pickups; the rest animates
	/// from the shared state.
	/// </summary>
	void Update () {


		if (_LevelSettings == null) {
			PhotonNetwork.Destroy (gameObject);
			Destroy (gameObject);
			return;
		}

		// Applies to items whose Icon contains CorruptData. Once the room holds a property named
		// by that icon (written in PickedUp), it rebuilds item data through
		// ItemList.SetCorruptItems if the entry lacks Damage, then regenerates the stat text. This
		// happens once per item.
		if (!CorruptItem_ResetStats) {
			if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("CorruptData")) {
				if (PhotonNetwork.room.CustomProperties.ContainsKey (((string)ItemList.Items [ItemID] ["Icon"]))) {

					if (!ItemList.Items [ItemID].ContainsKey ("Damage")) {
						ItemList.SetCorruptItems ();
					}
					
					StatText_Transform.GetComponent<TextMesh> ().text = ItemList.GetStatText (ItemID, 1.5f, 0);
					StatText_Transform.localScale = Vector3.one * 0.5f;

					while (StatText_Renderer.bounds.size.x > 10) {
						StatText_Transform.localScale = StatText_Transform.localScale - new Vector3 (1, 1, 0) * 0.002f;
					}

					StatText_Small = StatText_Transform.localScale;
					StatText_Transform.localScale = Vector3.one * 0.5f;

					// Reseeds Unity's Random from real time in milliseconds after the rebuild.
					Random.InitState (Mathf.RoundToInt (Time.realtimeSinceStartup * 1000));
					CorruptItem_ResetStats = true;
				}
			} else {
				CorruptItem_ResetStats = true;
			}
		}

		// Only the owning client moves the item and decides pickups; the others receive position
		// and LockedTimer through OnPhotonSerializeView.
		if (_PhotonView.isMine) {
			
			


			// The push collider grows by one unit per second after spawn, capped at 1, or at 0.5
			// for rarity 999.
			ItemPushColl.radius = ItemPushColl.radius + Time.deltaTime;

			if (Rarity == 999 && ItemPushColl.radius >= 0.5f) {
				ItemPushColl.radius = 0.5f;
			}

			if (ItemPushColl.radius >= 1) {
				ItemPushColl.radius = 1;
			}


			Vector3 NewPos = _Transform.position;
			Vector3 moveTo = Vector3.zero;

			Collider[] cols;

			// Every other item within 8 units in x and y (4.5 for rarity 999) adds a push of 10
			// units per second directly away from it.
			cols = Physics.OverlapSphere (_Transform.position, 12, LayerMask.GetMask (new string[]{ "ItemPushColl" }));



			foreach (Collider item in cols) {
				if (item.transform != _Transform) {
					if (Rarity < 999) {
						if (Vector2.Distance (item.transform.position, _Transform.position) < 8) {
							moveTo += -((item.transform.position - _Transform.position).normalized) * 10 * Time.deltaTime;
						}
					} else {
						if (Vector2.Distance (item.transform.position, _Transform.position) < 4.5f) {
							moveTo += -((item.transform.position - _Transform.position).normalized) * 10 * Time.deltaTime;
						}
					}
				}
			}

			RaycastHit hit;

			LayerMask GroundMask = LayerMask.GetMask (new string[]{ "Default", "Lava" });

			// Keeps the item between 9 and 10 units above ground or lava below it: closer than 9
			// pushes up, farther than 10 pushes down, and in between adds nothing.
			if (Physics.Raycast (_Transform.position, Vector3.down, out hit, 999, GroundMask)) {

				if (hit.distance <= 9) {
					moveTo += Vector3.up * 10 * Time.deltaTime;
				} else if (hit.distance > 10) {
					moveTo += Vector3.down * 10 * Time.deltaTime;
				}
				
			}

			// Movement stays in the item's own depth plane.
			moveTo.z = 0;

			bool OutOfSpawnRoom = false;
			Vector3 TargetPos = _Transform.position;

			// In normal rooms the item heads for the nearest enemy spawn point. OutOfSpawnRoom
			// turns true when any spawn point has an unobstructed line to the item. It turns false
			// again when the item sits inside ground geometry along z.
			if (_LevelSettings.IsSpecialRoom == false) {
				


				if (_LevelSettings.EnemySpawnPoints != null && _LevelSettings.EnemySpawnPoints.Count > 0) {
					TargetPos = _LevelSettings.EnemySpawnPoints [0];
					foreach (Vector2 spawnPoint in _LevelSettings.EnemySpawnPoints) {
						// The <= comparison lets a later point win a tie.
						if (Vector2.Distance (_Transform.position, spawnPoint) <= Vector2.Distance (_Transform.position, TargetPos)) {
							TargetPos = spawnPoint;
						}

						


						if (!Physics.Raycast (_Transform.position, (Vector3)spawnPoint + Vector3.forward * _LevelSettings.Zpos - _Transform.position, out hit, (Vector3.Distance ((Vector3)spawnPoint + Vector3.forward * _LevelSettings.Zpos, _Transform.position)-0.1f), GroundMask)) {
							OutOfSpawnRoom = true;
						}
					}
				}

				// A ray starting 10 units in front and running 20 units along z; a hit means the
				// item overlaps ground geometry.
				if (Physics.Raycast (_Transform.position - Vector3.forward*10, Vector3.forward, out hit, 20, GroundMask)) {
					OutOfSpawnRoom = false;
				}


				// When false, moves straight toward the nearest spawn point at 5 units per second
				// by setting the position, so collisions are ignored. Otherwise the push and hover
				// vector goes through MyCharController.
				if (OutOfSpawnRoom == false && _LevelSettings.IsSpecialRoom == false) {

					

					TargetPos.z = _LevelSettings.Zpos;
					moveTo = TargetPos - _Transform.position;
					moveTo.z = 0;



					_Transform.position = _Transform.position + moveTo.normalized * 5 * Time.deltaTime;



				} else {
					_MyCharController.Move (moveTo);
				}
			} else {
				

				// Final and Boss rooms add a fixed 5-unit pull toward their portal while the item
				// is more than 20 units away in x and y. Unlike the push and hover terms, that
				// pull is not scaled by deltaTime.
				if (_LevelSettings.Event.Contains ("Final") || _LevelSettings.Level_Name.Contains ("Final")) {
					if (Vector2.Distance (_Transform.position, _LevelSettings.Portal.position) > 20) {
						Vector3 dirToPortal = _LevelSettings.Portal.position - _Transform.position;
						dirToPortal.z = 0;

						moveTo = moveTo + dirToPortal.normalized * 5;
					}

					_MyCharController.Move (moveTo);
				} else if (_LevelSettings.Event == "Boss") {
					if (Vector2.Distance (_Transform.position, _LevelSettings.Portal_Boss.position) > 20) {
						Vector3 dirToPortal = _LevelSettings.Portal_Boss.position - _Transform.position;
						dirToPortal.z = 0;

						moveTo = moveTo + dirToPortal.normalized * 5;
					}

					_MyCharController.Move (moveTo);
				} else if (_LevelSettings.Event == "SecretRoom") {



					// In the secret room, a blocked line to Portal_Secret moves the item straight
					// toward it, ignoring walls; a clear line uses normal movement.
					if (Physics.Raycast (_Transform.position, _LevelSettings.Portal_Secret.position - _Transform.position, out hit, (Vector3.Distance (_LevelSettings.Portal_Secret.position, _Transform.position)-0.1f), GroundMask)) {
						Vector3 dirToPortal = _LevelSettings.Portal_Secret.position - _Transform.position;
						dirToPortal.z = 0;
						_Transform.position = _Transform.position + dirToPortal.normalized * 5 * Time.deltaTime;
					} else {
						_MyCharController.Move (moveTo);
					}

				} else {
				_MyCharController.Move (moveTo);
				}
			}

			// Whatever position the steps above produced becomes a target: the item returns to its
			// frame-start position and moves toward it by at most 8 units per second.
			Vector3 PushItemNewPos = _Transform.position;


			_Transform.position = NewPos;
			_Transform.position = Vector3.MoveTowards (_Transform.position, PushItemNewPos, 8 * Time.deltaTime);



			Transform goingForPlayer = null;

			// Picks the nearest player who has at least Cost coins in the room property
			// <viewID>Coins and whose last paid pickup was over 3 s ago. A nearer player who fails
			// the coin or time test does not block a farther one who passes.
			foreach (MyFunctions.PlayerComponents PC in MainNetwork.PlayersComponents) {
				if (goingForPlayer == null || Vector3.Distance(_Transform.position, PC._Transform.position) < Vector3.Distance(_Transform.position, goingForPlayer.position)) {
					if (Cost <= (int)PhotonNetwork.room.CustomProperties [PC._PhotonView.viewID.ToString () + "Coins"] && Time.time - PC._Player.CurrentlyPickingUpItem > 3) {
						goingForPlayer = PC._Transform;
					}
				}
			}




			PickupDelay -= Time.deltaTime;

			// Pickup needs state 1, the spawn delay passed, the chosen player within 4 units, no
			// vote, a matching or absent lock, the item enabled, and its scale at least 0.95. The
			// state test stops a second request while the state is 99.
			if (goingForPlayer != null && state == 1 && PickupDelay <= 0) {

				if (Vector3.Distance (goingForPlayer.position, _Transform.position) < 4 && !TwitchVote) {
					
					if (OnlyForPlayerID == -1 || goingForPlayer.GetComponent<PhotonView> ().viewID == OnlyForPlayerID) {

						if (IsDisabled == false) {

							if (_Transform.localScale.x >= 0.95f) {
								if (!IsHidden && Time.time - ItemOpenedTime > 0.5f) {
									// State 99 blocks repeat requests on the owner until PickedUp
									// sets state 10 on every client.
									state = 99;
									_PhotonView.RPC ("PickedUp", PhotonTargets.All, goingForPlayer.GetComponent<PhotonView> ().viewID);

									// ShopOwner receives the item's rounded depth.
									ShopOwner.ItemBought = Mathf.RoundToInt (Zpos);


									// Removes every other level object whose name contains ItemNew
									// within 5 units of depth, so only one item of the set can be
									// taken.
									if (DestroyOtherItems) {
										
										foreach (GameObject obj in LevelMaster.LevelObjects) {
											if (obj != null && obj.name.Contains ("ItemNew")) {
												if (Mathf.Abs (obj.transform.position.z - _Transform.position.z) < 5) {
													if (obj != gameObject) {
														PhotonNetwork.Destroy (obj);
													}
												}
											}
										}
									}



								}

								if (IsHidden) {
									state = 99;
									// A hidden item is opened instead of picked up, and DoOpen
									// resets its state to 0 so it can be taken later. Both
									// branches cannot run in one frame, since the first needs
									// IsHidden false.
									_PhotonView.RPC ("DoOpen", PhotonTargets.All, goingForPlayer.GetComponent<PhotonView> ().viewID);


								}
							}
						}

					}

				}

			}


			// When the countdown ends, a buffered RPC clears the lock on every client, including
			// clients that join later; HasLockedTimer makes it fire only once.
			if (LockedTimer > 0) {
				LockedTimer -= Time.deltaTime;

			} else {
				if (HasLockedTimer) {
					HasLockedTimer = false;
					_PhotonView.RPC ("SetOnlyForPlayerID", PhotonTargets.AllBuffered, -1);
				}
			}


		}

		// Disabled items shrink quickly toward zero; enabled ones grow back slowly.
		if (IsDisabled) {
			MoveInterpTransform.localScale = Vector3.Lerp (MoveInterpTransform.localScale, Vector3.zero, 5 * Time.deltaTime);
		} else {
			MoveInterpTransform.localScale = Vector3.Lerp (MoveInterpTransform.localScale, Vector3.one, 1 * Time.deltaTime);
		}

		// Colour pulses on a 2 s period from _Color toward white, reaching at most 0.6*0.7 = 0.42
		// of the way.
		Icon_Renderer.material.color = Color.Lerp (_Color, Color.Lerp (_Color, Color.white, 0.7f), Mathf.PingPong (Time.time + rndCol, 1) * 0.6f);


		// _ShinyVal sweeps from -1 to 1 and restarts every 1/0.3, about 3.3 s.
		Icon_ShinyEff.material.SetFloat ("_ShinyVal", -1 + Mathf.Repeat (Time.time*0.3f + rndCol*1.4f, 1) * 2);


		// Every 0.4 s, counts items within 11 units. More than one hit is required, since this
		// item's own collider can be among the hits, as the push loop's self check allows for.
		OtherItemsNearbyTimer -= Time.deltaTime;
		if (OtherItemsNearbyTimer <= 0) {
			OtherItemsNearbyTimer = 0.4f;
			OtherItemsNearby = false;

			Collider[] CollsAround = Physics.OverlapSphere (_Transform.position, 11, LayerMask.GetMask (new string[]{ "ItemPushColl" }));
			if (CollsAround.Length > 1) {
				OtherItemsNearby = true;
			}
		}

		if (state <= 11) {
			// With other items nearby and the local player more than 5 units from a point 5 below
			// the item, the stat text shrinks to its fitted size, sits at z -9 and fades to 0.4
			// alpha. Otherwise it returns to full size at z -10 and full alpha. Alpha only changes
			// in state 1.
			if (OtherItemsNearby && Vector3.Distance (_Transform.position - Vector3.up*5, MainNetwork.MyPlayer.position) > 5) {
				StatText_Transform.localScale = Vector3.Lerp (StatText_Transform.localScale, StatText_Small, Time.deltaTime * 4);

				StatText_Transform.localPosition = new Vector3 (StatText_Transform.localPosition.x, StatText_Transform.localPosition.y, -9);


				if (state == 1) {
					StatText_Renderer.material.color = Color.Lerp (StatText_Renderer.material.color, new Color (1, 1, 1, 0.4f), Time.deltaTime * 8);

					CostText_Renderer.material.color = Color.Lerp (CostText_Renderer.material.color, new Color (1, 1, 1, 0.4f), Time.deltaTime * 8);
				}
			} else {
				StatText_Transform.localScale = Vector3.Lerp (StatText_Transform.localScale, Vector3.one * 0.5f, Time.deltaTime * 4);

				StatText_Transform.localPosition = new Vector3 (StatText_Transform.localPosition.x, StatText_Transform.localPosition.y, -10);

				if (state == 1) {
					StatText_Renderer.material.color = Color.Lerp (StatText_Renderer.material.color, new Color (1, 1, 1, 1), Time.deltaTime * 8);

					CostText_Renderer.material.color = Color.Lerp (CostText_Renderer.material.color, new Color (1, 1, 1, 1), Time.deltaTime * 8);
				}
			}
		}


		if (state == 0) {

			// Height drops by 13 per second from 8 to 0.5, taking about 0.58 s, and the item then
			// becomes takeable in state 1. Meanwhile the icon eases toward that height and spins
			// toward 360 degrees.
			Icon_val = Icon_val - Time.deltaTime * 13;

			if (Icon_val <= (0.5f)) {
				Icon_val = 0.5f;
				state = 1;
			}

			Icon_Transform.localPosition = Vector3.Lerp (Icon_Transform.localPosition, Vector3.up * Icon_val + (-Vector3.forward * 1), Time.deltaTime * 7);
			Icon_rot = Mathf.Lerp (Icon_rot, 360, Time.deltaTime * 8);
			Icon_Transform.localEulerAngles = new Vector3 (0, 0, Icon_rot);

		}


		if (state >= 1 && state <= 11) {
			if (state == 1) {
				// Idle sway: tilt swings between 15 and -15 degrees on a 2 s cycle, and the icon
				// bobs between y 2 and -2 on a 0.8 s cycle.
				Icon_Transform.localEulerAngles = new Vector3 (0, 0, Mathf.LerpAngle (Icon_Transform.localEulerAngles.z, 15 * (1 - Mathf.PingPong (Time.time + rndCol, 1) * 2), Time.deltaTime * 2));



				Icon_Transform.localPosition = new Vector3 (0, Mathf.Lerp (Icon_Transform.localPosition.y, (0.5f - Mathf.PingPong (Time.time + rndCol, 0.4f) * 2.5f) * 4, Time.deltaTime * 2), -1);

			}

			// Stat text tilts between 5 and -5 degrees (1.111*1.8 = 2) and rides 2.35 plus half
			// its height up, bobbing 0.9 each way. The cost text settles at y -3.5.
			StatText_Transform.localEulerAngles = new Vector3 (0, 0, Mathf.LerpAngle (StatText_Transform.localEulerAngles.z, 5 * (1 - Mathf.PingPong (Time.time, 1.11111116f) * 1.8f), Time.deltaTime * 2));
			StatText_Transform.localPosition = new Vector3 (0, Mathf.Lerp (StatText_Transform.localPosition.y, (2.35f + StatText_Renderer.bounds.size.y*0.5f) + (0.5f - Mathf.PingPong (Time.time, 0.4f) * 2.5f)*1.8f, Time.deltaTime * 2), StatText_Transform.localPosition.z);

			CostText_Transform.localPosition = new Vector3 (0, Mathf.Lerp(CostText_Transform.localPosition.y, (-3.5f), Time.deltaTime*2), StatText_Transform.localPosition.z);
		}

		// A hidden item shows a ring that grows from scale 0 to 40 while fading from 0.5 alpha to
		// 0 every 2 s. It also hides the icon and stat text, and plays its sound in the first 0.2
		// s of each cycle if the sound is not already playing.
		if (IsHidden) {
			
			StatText_Renderer.material.color = new Color (0, 0, 0, 0);
			ItemBlingEffect_Transform.position = Icon_Transform.position;

			ItemBlingEffect_Transform.localScale = Vector3.Lerp (Vector3.zero, Vector3.one * 40, Mathf.Repeat ((Time.time - ItemBlingEffect_StartTime) * 0.5f, 1));

			ItemBlingEffect_Renderer.material.color = Color.Lerp (
				new Color (1, 1, 1, 0.5f),
				new Color (1, 1, 1, 0f),
				Mathf.Repeat ((Time.time - ItemBlingEffect_StartTime) * 0.5f, 1));


			Icon_Renderer.enabled = false;

			if (Mathf.Repeat ((Time.time - ItemBlingEffect_StartTime) * 0.5f, 1) < 0.1f) {
				if (!Audio_ItemHidden.isPlaying) {
					Audio_ItemHidden.Play ();
				}
			}
		} else {
			
			ItemBlingEffect_Transform.localScale = Vector3.zero;
			Icon_Renderer.enabled = true;

		}



		LockedText_Transform.position = Icon_Transform.position - Vector3.up * 3;

		// The countdown shows rounded-up whole seconds: 2.3 left gives Floor(3.3) = 3.
		if (LockedTimer > 0) {
			LockedText_TextMesh.text = LockedText + "<size=55> [" + Mathf.Floor (LockedTimer + 1) + "]</size>";
		} else if (LockedTimer == -1) {
			LockedText_TextMesh.text = LockedText;
		} else {
			LockedText_TextMesh.text = string.Empty;
		}

		// Vote items replace the lock label with the current vote text every frame.
		if (TwitchVote) {
			LockedText_Transform.localScale = Vector3.one * 0.4f;
			LockedText_Transform.position = Icon_Transform.position - Vector3.up * 3;
			LockedText_TextMesh.text = "<size=60>" + TwitchCurrentVotes + "</size>";
		}


		// Rise phase: the icon eases toward 10 units above the picker and spins at 600 degrees per
		// second. Pickup_val, set to 0.7 by PickedUp, reaches 0 after 0.7 s, and then the flight's
		// start point is stored.
		if (state == 10) {


			Icon_Transform.position = Vector3.Lerp (Icon_Transform.position, new Vector3 (PickedUpBy.position.x, PickedUpBy.position.y + 3 + 7, Icon_Transform.position.z), Time.deltaTime * 3);

			Icon_Transform.Rotate (0, 0, 600 * Time.deltaTime);
			LockedText_Transform.localScale = Vector3.zero;

			Pickup_val = Pickup_val - Time.deltaTime;

			if (Pickup_val <= 0) {
				state = 11;
				Pickup_val = 0;
				FlyToPlayerStartPos = Icon_Transform.position;
			}
		}

		if (state == 11) {


			Icon_Transform.localEulerAngles = new Vector3 (0, 0, Mathf.LerpAngle(Icon_Transform.localEulerAngles.z, 0, Time.deltaTime*4));

			// Flight progress climbs 3.3 per second, so the icon reaches the picker in about 0.3
			// s. The inner Lerp gives the point on the path, and the outer one smooths toward it.
			Pickup_val = Pickup_val + Time.deltaTime*3.3f;

			Icon_Transform.position = Vector3.Lerp (Icon_Transform.position, Vector3.Lerp (FlyToPlayerStartPos, PickedUpBy.position, Pickup_val), Time.deltaTime * 20);



			// Entering state 12 finishes the pickup once. Sound and particles play on every
			// client, while stat changes run only on the client that owns the picker's view.
			if (Pickup_val >= 1) {
				state = 12;

				Icon_Transform.localScale = Vector3.zero;

				GameObject GrabSound = (GameObject)Instantiate (Resources.Load ("Audio/Audio_ItemPickupB"), Icon_Transform.position, Quaternion.identity);
				Destroy (GrabSound, 10);
				GrabSound.GetComponent<AudioSource> ().Play ();

				Player NewItemPlayer = PhotonView.Find (PickedUpByPlayerID).GetComponent<Player> ();
				NewItemPlayer.ItemPickupParticles.startColor = NewItemPlayer._Color;
				NewItemPlayer.ItemPickupParticles.Play ();

				if (PhotonView.Find (PickedUpByPlayerID).isMine) {






					// All property changes collect in one Hashtable and go out in a single
					// SetCustomProperties call. Values are read from the room properties as this
					// client currently sees them, then modified and written back.
					Hashtable room_Hashtable = new Hashtable ();



					List<short> PlayerItemList = new List<short> ();

					if (PhotonNetwork.room.CustomProperties.ContainsKey (PickedUpByPlayerID.ToString () + "ItemList")) {
						PlayerItemList = new List<short> ((short[])PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "ItemList"]);
					}


					// A rarity 10 pickup drops, through the master client, every rarity 10 item
					// already held. The i-- after RemoveAt keeps the next entry from being
					// skipped.
					for (int i = 0; i < PlayerItemList.Count; i++) {
						if (Rarity == 10 && (int)ItemList.Items [PlayerItemList [i]] ["Rarity"] == 10) {
							MainNetwork._PhotonView.RPC ("DropItem", PhotonTargets.MasterClient, PickedUpByPlayerID, (int)PlayerItemList [i], string.Empty);
							PlayerItemList.RemoveAt (i);
							i--;
						}
					}

					// Rarity 10 items call Do<Icon> on the player through SendMessage. The first
					// such pickup in the room sets the cooldown to its max and stores both values
					// under ActiveItemCD<ItemID> and ActiveItemCDMax<ItemID>; later pickups
					// restore them from the room.
					if (Rarity == 10) {
						
						if (PhotonNetwork.room.CustomProperties.ContainsKey ("ActiveItemCD" + ItemID.ToString ()) == false) {
							NewItemPlayer.SetInitialItemCD = true;
							NewItemPlayer.SendMessage ("Do"+(string)ItemList.Items [ItemID] ["Icon"]);
							NewItemPlayer.ActiveItemCooldown = NewItemPlayer.ActiveItemCooldownMax;
							room_Hashtable.Add ("ActiveItemCD" + ItemID.ToString (), NewItemPlayer.ActiveItemCooldown);
							room_Hashtable.Add ("ActiveItemCDMax" + ItemID.ToString (), NewItemPlayer.ActiveItemCooldownMax);
						} else {
							NewItemPlayer.SetInitialItemCD = true;
							NewItemPlayer.SendMessage ("Do"+(string)ItemList.Items [ItemID] ["Icon"]);
							NewItemPlayer.ActiveItemCooldown = (int)PhotonNetwork.room.CustomProperties ["ActiveItemCD" + ItemID.ToString ()];
							NewItemPlayer.ActiveItemCooldownMax = (int)PhotonNetwork.room.CustomProperties ["ActiveItemCDMax" + ItemID.ToString ()];
						}
					}


					PlayerItemList.Add ((short)ItemID);

					room_Hashtable.Add (PickedUpByPlayerID.ToString () + "ItemList", PlayerItemList.ToArray ());
					// Coins drop by Cost; the player selection in Update required at least Cost
					// coins.
					room_Hashtable.Add (PickedUpByPlayerID.ToString () + "Coins", (int)(PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "Coins"]) - Cost);



					if (ItemList.Items [ItemID].ContainsKey ("Synergy")) {

					
						// Counts owned items with the same Synergy, the new item included. Rarity
						// 0 items count once per copy, others once per ID: two copies of a rarity
						// 0 item plus two of a rarity 1 item give 2 + 1 = 3.
						string Synergy = ((string)ItemList.Items [ItemID] ["Synergy"]);
						int SynergyCount = 0;
						HashSet<int> ItemsAdded = new HashSet<int> ();

						foreach (short item in PlayerItemList) {
							if (ItemList.Items [item].ContainsKey ("Synergy")) {
								if ((string)ItemList.Items [item] ["Synergy"] == (string)ItemList.Items [ItemID] ["Synergy"]) {


									if ((int)ItemList.Items [item] ["Rarity"] == 0) {
										SynergyCount++;
									} else {
										if (!ItemsAdded.Contains (item)) {
											ItemsAdded.Add (item);
											SynergyCount++;
										}
									}

								}
							}
						}

						// Every SynergyResult entry for this synergy whose threshold is met drops
						// its item for this player through the master client. UltimateCorruption
						// can appear once per room, and any result once per player through the
						// <viewID>SynergySpawned<Icon> key. Results not yet in UnlockedItems are
						// queued in UnlockManager.NewUnlocks.
						foreach (Dictionary<string,object> ItemEntry in ItemList.Items) {
							if (ItemEntry.ContainsKey ("SynergyResult")) {
								if ((string)((object[])ItemEntry ["SynergyResult"]) [0] == Synergy && SynergyCount >= (int)((object[])ItemEntry ["SynergyResult"]) [1]) {



									if ((string)ItemEntry ["Icon"] == "UltimateCorruption") {
										if (!PhotonNetwork.room.CustomProperties.ContainsKey ("UltimateCorruption")) {
											room_Hashtable.Add ("UltimateCorruption", true);
										} else {
											continue;
										}
									}

									if (!PhotonNetwork.room.CustomProperties.ContainsKey (PickedUpByPlayerID.ToString () + "SynergySpawned" + (string)ItemEntry ["Icon"])) {
										room_Hashtable.Add (PickedUpByPlayerID.ToString () + "SynergySpawned"+ (string)ItemEntry ["Icon"] , true);
									} else {
										continue;
									}

									MainNetwork._PhotonView.RPC ("DropItemForPlayerOnly", PhotonTargets.MasterClient, PickedUpByPlayerID, 1, (string)ItemEntry ["Icon"]);

									if (!ItemList.UnlockedItems.Contains(ItemList.ItemNameToID ((string)ItemEntry ["Icon"]))) {
										List<object> NewUnlockData = new List<object> ();
										NewUnlockData.Add ("UnlockItem");
										NewUnlockData.Add (ItemList.ItemNameToID ((string)ItemEntry ["Icon"]));
										UnlockManager.NewUnlocks.Add (NewUnlockData.ToArray());
									}
								}
							}
						}

					}

					if (ItemList.Items [ItemID].ContainsKey ("Bombs")) {
						room_Hashtable.Add (PickedUpByPlayerID.ToString () + "Bombs", (int)(PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "Bombs"]) + (int)ItemList.Items [ItemID] ["Bombs"]);
					}

					// MaxHealth raises HealthMax and Health by the same amount. For HealingHeart
					// icons, Health is computed from the old HealthMax instead, giving a full
					// heal. With Health 3, HealthMax 6 and MaxHealth 2, the normal case gives 5 of
					// 8 and HealingHeart gives 8 of 8.
					if (ItemList.Items [ItemID].ContainsKey ("MaxHealth")) {

						if (!((string)ItemList.Items [ItemID] ["Icon"]).Contains ("HealingHeart")) {
							
							room_Hashtable.Add (PickedUpByPlayerID.ToString () + "HealthMax", (int)(PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "HealthMax"]) + (int)ItemList.Items [ItemID] ["MaxHealth"]);
							room_Hashtable.Add (PickedUpByPlayerID.ToString () + "Health", (int)(PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "Health"]) + (int)ItemList.Items [ItemID] ["MaxHealth"]);

						} else {
							room_Hashtable.Add (PickedUpByPlayerID.ToString () + "HealthMax", (int)(PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "HealthMax"]) + (int)ItemList.Items [ItemID] ["MaxHealth"]);
							room_Hashtable.Add (PickedUpByPlayerID.ToString () + "Health", (int)(PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "HealthMax"]) + (int)ItemList.Items [ItemID] ["MaxHealth"]);
						}

					}

					if (ItemList.Items [ItemID].ContainsKey ("SpikedPendant")) {

						// Lowers HealthMax by 2 but not below 1, then clamps Health into 0..new
						// max: 6 of 6 becomes 4 of 4, and 1 of 2 becomes 1 of 1.
						int NewMaxHealth = Mathf.RoundToInt (Mathf.Clamp ((int)PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "HealthMax"] - 2, 1, 999));
						room_Hashtable.Add (PickedUpByPlayerID.ToString () + "HealthMax", NewMaxHealth);
						room_Hashtable.Add (PickedUpByPlayerID.ToString () + "Health", Mathf.RoundToInt (Mathf.Clamp ((int)PhotonNetwork.room.CustomProperties [PickedUpByPlayerID.ToString () + "Health"], 0, NewMaxHealth)));
							
					}

					// These room-wide flags are written only once; MimicsCurse stores the level
					// index at which it was taken.
					if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("MimicsCurse")) {
						if (!PhotonNetwork.room.CustomProperties.ContainsKey ("MimicsCurse")) {
							room_Hashtable.Add ("MimicsCurse", (int)PhotonNetwork.room.CustomProperties ["LevelIndex"]);
						}

					}

					if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("GlitchChests")) {
						if (!PhotonNetwork.room.CustomProperties.ContainsKey ("GlitchChests")) {
							room_Hashtable.Add ("GlitchChests", true);
						}
					}

					if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("ExplosiveLove")) {
						if (!PhotonNetwork.room.CustomProperties.ContainsKey ("ExplosiveLove")) {
							room_Hashtable.Add ("ExplosiveLove", true);
						}
					}

					if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("UltimateCorruption")) {
						
						MainNetwork._PhotonView.RPC ("DoUltimateCorruption", PhotonTargets.All, 0);

					}

					if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("Malbyte")) {

						// Increments a counter saved locally through ES3, outside the room
						// properties.
						int UpgradeCurrency = ES3.Load<int>("UpgradeCurrency", 0, MainNetwork._ES3Settings);
						UpgradeCurrency++;
						ES3.Save<int>("UpgradeCurrency", UpgradeCurrency, MainNetwork._ES3Settings);
					}

					if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("TwitchBits")) {

						// One drone per name from the TwitchBits data. The first pickup creates it
						// following the local player; later ones raise its Power by 1, up to 10.
						if (!Twitch.ViewerBitsDrones.Contains (TwitchBitsBy)) {
							Twitch.ViewerBitsDrones.Add (TwitchBitsBy, null);
						}


						if (Twitch.ViewerBitsDrones [TwitchBitsBy] == null) {
							Twitch.ViewerBitsDrones [TwitchBitsBy] = (GameObject)GameObject.Instantiate(Resources.Load ("TwitchBitsDrone"), MainNetwork.MyPlayer.position + Vector3.up * 4, Quaternion.identity);
							((GameObject)Twitch.ViewerBitsDrones [TwitchBitsBy]).GetComponent<TwitchBitsDrone> ().ToFollow = MainNetwork.MyPlayer;
						} else {
							((GameObject)Twitch.ViewerBitsDrones [TwitchBitsBy]).GetComponent<TwitchBitsDrone> ().Power = Mathf.Clamp(((GameObject)Twitch.ViewerBitsDrones [TwitchBitsBy]).GetComponent<TwitchBitsDrone> ().Power + 1, 0, 10);
						}

					}


					PhotonNetwork.room.SetCustomProperties (room_Hashtable, null, false);



					// After the batch is sent, the master destroys the item through Received, and
					// the picker is squeezed on all clients.
					_PhotonView.RPC ("Received", PhotonTargets.MasterClient, PickedUpByPlayerID);

					PhotonView.Find (PickedUpByPlayerID).RPC ("DoSqueeze", PhotonTargets.All, 2f);

					// Counted toward game-over stats from level index 1 on, except for rarity 999.
					if (LevelMaster.LevelIndex >= 1 && (int)ItemList.Items [ItemID] ["Rarity"] != 999 ) {
						MainNetwork.GameOverStats ("ItemsAquired", 1);
					}
				}
			}
		}
	}


	/// <summary>
	/// Runs on all clients once the owner accepts a pickup, and switches the item to the rise
	/// animation.
	/// </summary>
	[PunRPC]
	void PickedUp(int PlayerID) {
		state = 10;
		Pickup_val = 0.7f;
		PickedUpByPlayerID = PlayerID;
		PickedUpBy = PhotonView.Find (PlayerID).transform;
		ItemParticles.Stop ();

		// Paid pickups stamp the player's CurrentlyPickingUpItem, which keeps Update from choosing
		// that player for 3 s. Only the picker's client broadcasts the coin message, so it appears
		// once.
		if (Cost > 0) {
			PickedUpBy.GetComponent<Player> ().CurrentlyPickingUpItem = Time.time;
			if (PhotonView.Find (PlayerID).isMine)
				MainNetwork._PhotonView.RPC ("SendMsg", PhotonTargets.All, PlayerID, "-" + Cost.ToString () + " Coins", 0f, false);
		}


		// The first pickup of a CorruptData item stores a random number from 0 to 999998 under the
		// icon name. Its appearance in the room makes Update on every client rebuild corrupt item
		// stats.
		if (PhotonView.Find (PlayerID).isMine) {
			if (((string)ItemList.Items [ItemID] ["Icon"]).Contains ("CorruptData")) {
				if (!PhotonNetwork.room.CustomProperties.ContainsKey (((string)ItemList.Items [ItemID] ["Icon"]))) {
					Hashtable room_Hashtable = new Hashtable ();
					room_Hashtable.Add (((string)ItemList.Items [ItemID] ["Icon"]), Random.Range (0, 999999));
					PhotonNetwork.room.SetCustomProperties (room_Hashtable, null, false);
				}
			}
		}

		// In shop rooms, a paid item with a ShopOwner object within 10 units of depth counts
		// toward the level's ShopItemBuy challenge.
		if (_LevelSettings.Event == "Shop") {
			
			bool ShopIsClose = false;

			foreach (GameObject obj in LevelMaster.LevelObjects) {
				if (obj != null && obj.name.Contains ("ShopOwner")) {
					if (Mathf.Abs (_Transform.position.z - obj.transform.position.z) < 10) {
						ShopIsClose = true;
					}
				}
			}

			if (ShopIsClose && Cost > 0) {
				
				ChallengesManager.AddState (LevelMaster.LevelIndex.ToString () + "ShopItemBuy", 1);
			}

		}
	}

	/// <summary>
	/// Sent to the master only, which removes the item for everyone.
	/// </summary>
	[PunRPC]
	void Received(int PlayerID) {
		PhotonNetwork.Destroy (gameObject);
	}



	/// <summary>
	/// Turns a hidden item into a normal one and replays the drop-in from height 8. ItemOpenedTime
	/// starts the 0.5 s wait before the item can be taken.
	/// </summary>
	[PunRPC]
	IEnumerator DoOpen(int PlayerID) {
		yield return new WaitForEndOfFrame ();

		IsHidden = false;
		IconHidden_Renderer.enabled = false;
		ItemOpenedTime = Time.time;

		state = 0;
		Icon_val = 8;
		Icon_rot = 0;
	}

	/// <summary>
	/// While disabled, Update blocks pickup and shrinks MoveInterpTransform.
	/// </summary>
	[PunRPC] 
	void DoDisable(bool _IsDisabled) {
		IsDisabled = _IsDisabled;
		print ("Item disabled");
	}

	/// <summary>
	/// Repeats Start's cost label setup for a new cost. The label stays transparent until Update
	/// fades it in during state 1, and a cost of 0 hides it.
	/// </summary>
	[PunRPC]
	IEnumerator SetCost(int _Cost) {
		yield return new WaitForEndOfFrame ();
		Cost = _Cost;
		CostText_Transform.localScale = Vector3.one * 0.5f;
		CostText_Transform.GetComponent<TextMesh> ().text = "<color=#ACACACFF><size=30>Coins x" + Cost.ToString () + "</size></color>";
		CostText_Renderer.material.color = new Color (1, 1, 1, 0);

		if (Cost == 0) {
			CostText_Transform.localScale = Vector3.zero;
		}

	}

	/// <summary>
	/// Repeats Start's lock label setup for a new lock; when no view matches the ID, such as the -1
	/// sent when LockedTimer ends, the label collapses.
	/// </summary>
	[PunRPC]
	IEnumerator SetOnlyForPlayerID(int _OnlyForPlayerID) {
		yield return new WaitForEndOfFrame ();

		OnlyForPlayerID = _OnlyForPlayerID;

		if (PhotonView.Find (OnlyForPlayerID) != null) {
			LockedText_Renderer.material.color = new Color (1, 1, 1, 1);

			LockedText_Transform.localScale = Vector3.one * 0.4f;

			LockedText = "<size=50>" + PhotonView.Find (OnlyForPlayerID).GetComponent<Player> ().PlayerName.text + "</size>";
			LockedText_TextMesh.text = LockedText;
			LockedText_Renderer.material.color = PhotonView.Find (OnlyForPlayerID).GetComponent<Player> ()._Color - new Color (0, 0, 0, 0.3f);

		} else {
			LockedText_Transform.localScale = Vector3.zero;
		}

	}

	/// <summary>
	/// Undoes Start's ItemsCount increment. For a picked-up item, the stat text is unparented first
	/// so it is not destroyed with the item, and its ItemStatTextFade takes over.
	/// </summary>
	void OnDestroy() {
		_LevelSettings.ItemsCount--;

		if (state >= 10) {
			StatText_Transform.localScale = Vector3.one * 0.5f;
			StatText_Transform.parent = null;
			StatText_Transform.GetComponent<ItemStatTextFade> ().enabled = true;
			StatText_Transform = null;
		}
	}
		

	/// <summary>
	/// The owner sends position then LockedTimer; receivers must read them in the same order and
	/// with the same types.
	/// </summary>
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			stream.SendNext (transform.position);
			stream.SendNext (LockedTimer);
		} else {
			_Transform.position = (Vector3)stream.ReceiveNext ();
			LockedTimer = (float)stream.ReceiveNext ();
		}
	}

	public static string EditorHelper = "ItemNumber,Cost,ItemName(Forced)";
}
