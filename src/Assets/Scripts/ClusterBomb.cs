/*
 * Moves a tinted bomb fragment along Dir under clamped gravity while spinning, and removes it
 * after 30 seconds. Only the owner checks for hits, and only after a 0.5 s delay. On a hit it asks
 * every client over Photon to explode at its position and then to destroy it by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class ClusterBomb : MonoBehaviour {
	private Transform _Transform;
	public Renderer _Renderer;
	public Transform CollSphere;
	public Vector3 Dir = Vector3.up;
	public float Speed = 1f;
	public float Damage = 1;
	public float Size = 1f;
	public int PlayerID;
	public bool isMine;
	public float HSV_Value;
	private Color _Color;
	private float RotateSpeed;
	private float Delay = 0.5f;
	private RaycastHit hit;
	private Vector3 LastPos;
	public float Gravity;

	private void Start () 
	{
		_Transform = transform;

		// Motion stays in the XY plane; z is zeroed before normalizing so speed does not depend on
		// the input's depth.
		Dir.z = 0;

		Dir = Dir.normalized;

		_Transform.localScale = _Transform.localScale * Size;
		// Spin direction depends on the sign of Dir.x, so fragments thrown left and right turn
		// opposite ways.
		RotateSpeed = Dir.x * -UnityEngine.Random.Range(10f, 250f);
		_Transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-70f, 70f));

		// Hue is shifted back by 0.12 and wrapped into 0..1; HSV_Value 0.05 gives hue 0.93.
		_Color = Color.HSVToRGB(Mathf.Repeat(HSV_Value - 0.12f, 1f), 1, 1);
		_Color.a = 0.7f;
		_Renderer.material.color = Color.Lerp(_Color, Color.white, 0.3f);

		Destroy(gameObject, 30f);
	}
	
	private void Update ()
	{
		if (MainNetwork.GamePaused) {
			return;
		}

		LastPos = _Transform.position;

		// Vertical speed drops by 33 per second and is held within -50..50, so fall speed is
		// capped.
		Gravity = Mathf.Clamp (Gravity - 33 * Time.deltaTime, -50f, 50f);

		_Transform.Translate(Dir.normalized * (Speed * Time.deltaTime) + Vector3.up * (Gravity * Time.deltaTime), Space.World);

		_Transform.Rotate(0f, 0f, RotateSpeed * Time.deltaTime, Space.World);

		Delay -= Time.deltaTime;

		if (Delay <= 0 && isMine) 
		{



			// Walls and lava are swept with a quarter of the sphere's scale as radius and enemy
			// hitboxes with half. The final ray starts 10 units in front and runs 51 units forward
			// to catch enemies at other depths.
			if (Physics.SphereCast(LastPos, Mathf.Abs (CollSphere.lossyScale.x * 0.25f), _Transform.position - LastPos, out hit, Vector3.Distance(LastPos, _Transform.position), LayerMask.GetMask("Default", "Lava"))     
				||
				(Physics.SphereCast(LastPos, Mathf.Abs (CollSphere.lossyScale.x * 0.5f), _Transform.position - LastPos, out hit, Vector3.Distance(LastPos, _Transform.position), LayerMask.GetMask("EnemyHitBox")))
				||
				Physics.Raycast(_Transform.position - new Vector3(0, 0, 10), Vector3.forward, out hit, 51f, LayerMask.GetMask("EnemyHitBox")))
			{
				List<string> _Settings = new List<string>();

				// Values use the invariant culture so every client reads the same decimal
				// separator; "DontDoClusterBombs" is included in the explosion settings list.
				_Settings.Add("Size:" + (3f * Size).ToString(CultureInfo.InvariantCulture));
				_Settings.Add("Dmg:" + Damage.ToString(CultureInfo.InvariantCulture));
				_Settings.Add("Color:" + Mathf.Repeat(HSV_Value - 0.12f, 1f).ToString(CultureInfo.InvariantCulture));
				_Settings.Add("DontDoClusterBombs");

				MainNetwork._PhotonView.RPC("DoExplodeNew", PhotonTargets.All, new object[] {PlayerID, _Transform.position, _Settings.ToArray()});
				MainNetwork._PhotonView.RPC("DoDestroyObject", PhotonTargets.All, new object[] {gameObject.name});
			}
		}
	}
}
