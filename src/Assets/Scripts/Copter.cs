/*
 * Controls a flying enemy: the Photon owner moves it and fires projectiles, and other clients
 * receive position, animation state and HP through OnPhotonSerializeView. Within 20 units of the
 * focused player it hovers above them and attacks on a timer. Otherwise it returns toward its
 * spawn point and circles there. Every client plays the animation chosen by AnimState.
 */
using System;
using MyFunctions;
using System.Linq;
using UnityEngine;

public class Copter : MonoBehaviour {
	private PhotonView _PhotonView;
	private EnemyVars _EnemyVars;
	private Transform _Transform;
	public Renderer _Renderer;
	public Animation _Animation;
	public Transform AttackPivot;
	public AudioSource Audio_Attack;
	private MyCharController _MyCharController;
	private SphereCollider _SphereCollider;
	private RaycastHit hit;
	public float _HP = 1;
	public float _AttackSpeed = 1;
	private int AnimState;
	private Vector3 StartPos;
	private float RndIdle;
	private float AttackTimer;
	
	// Use this for initialization
	private void Start ()
	{
		// HP scales with _HP: a value of 1.5 gives 15.
		_EnemyVars = gameObject.AddComponent<EnemyVars>();
		_EnemyVars.HP = 10 * _HP;
		_EnemyVars._Renderer = new Renderer[] {_Renderer};
		_PhotonView = GetComponent<PhotonView>();
		_Transform = transform;
		_MyCharController = GetComponent<MyCharController>();
		_SphereCollider = GetComponent<SphereCollider>();

		_Animation ["idle"].speed = 4f;
		_Animation ["attack"].speed = 2.5f;

		RndIdle = UnityEngine.Random.value;
		StartPos = _Transform.position;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (_PhotonView.isMine && _EnemyVars.IsActive)
		{
			// Vector2.Distance ignores depth, so range is judged in the XY plane only.
			if (Vector2.Distance (_EnemyVars.FocusedPlayer.position, _Transform.position) < 20f) 
			{
				AnimState = 1;

				// With a ceiling within 6 units above the player it aims 2 units below the
				// ceiling, otherwise 6 units above the player, moving 2 units per second.
				if (Physics.Raycast (_EnemyVars.FocusedPlayer.position, Vector3.up, out hit, 6, LayerMask.GetMask ("Default"))) {
					_MyCharController.Move ((hit.point - (Vector3.up * 2) - _Transform.position).normalized * (2 * Time.deltaTime));
				} else {
					_MyCharController.Move ((_EnemyVars.FocusedPlayer.position + (Vector3.up * 6) - _Transform.position).normalized * (2 * Time.deltaTime));
				}

				AttackTimer -= Time.deltaTime;

				if (AttackTimer <= 0)
				{
					AnimState = 2;

					// The attack animation plays for 0.3 s of negative timer before the shot; the
					// reset is then 0.35–0.65 × 1.5 × _AttackSpeed, about 0.75 s for 0.5 and speed
					// 1, so a larger _AttackSpeed means slower attacks.
					if (AttackTimer <= -0.3f) 
					{
						AttackTimer = UnityEngine.Random.Range(0.35f, 0.65f) * 1.5f * _AttackSpeed;

						_PhotonView.RPC("DoAttackProjectile", PhotonTargets.All, AttackPivot.position, _EnemyVars.FocusedPlayer.position - AttackPivot.position, Mathf.RoundToInt(Time.time * 1000));
					}
				}
			}
			else
			{
				AttackTimer = 0.5f;
				AnimState = 0;

				if (Vector2.Distance (StartPos, _Transform.position) > 5f) 
				{
					_MyCharController.Move((StartPos - _Transform.position).normalized * (2 * Time.deltaTime));
				}
				else
				{
					// Near spawn it eases around a circle of radius 1 that turns once every 10 s,
					// offset by RndIdle so copters are out of step.
					_Transform.position = Vector3.Lerp(_Transform.position, StartPos + Quaternion.Euler(0f, 0f, 360f * Mathf.Repeat((Time.time + RndIdle) * 0.1f, 1f)) * Vector3.right * 1f, 2f * Time.deltaTime);

				}
			}
		}

		//AnimState = 0 = idle
		//Animationstate = 1 = fast idle
		//AnimState = 2 = attack

		if (AnimState == 0) 
		{
			_Animation.CrossFade ("idle", 0.3f);
			// These per-frame speeds replace the ones set in Start.
			_Animation ["idle"].speed = 7;
		}

		if (AnimState == 1) 
		{
			_Animation.CrossFade ("idle", 0.3f);
			_Animation ["idle"].speed = 9;
		}

		if (AnimState == 2) 
		{
			_Animation.CrossFade ("attack", 0.2f);
		}
	}

	[PunRPC]
	private void DoAttackProjectile(Vector3 start, Vector3 dir, int rnd)
	{
		Audio_Attack.pitch = UnityEngine.Random.Range (0.8f, 1.2f);
		Audio_Attack.Play ();

		// Seeding with the sender's millisecond time gives every client the same projectile
		// rotation; the generator is then reseeded from local time.
		UnityEngine.Random.InitState (rnd);
		GameObject newProjectile = (GameObject)Instantiate(Resources.Load("NewProjectile"), start, Quaternion.identity);
		NewProjectile projectile = newProjectile.GetComponent<NewProjectile>();
		projectile._Color = Color.Lerp (_EnemyVars._Renderer_DefaultColor, Color.white, 0.5f);
		projectile.Dir = dir.normalized;
		projectile.Speed = 15;
		projectile.Size = 1.5f;
		projectile.GrowSpeed = 4;
		projectile.RotateSpeed = UnityEngine.Random.Range (20f, 120f);
		UnityEngine.Random.InitState (Mathf.RoundToInt(Time.time * 1000));
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (_Transform != null) 
		{
			if (stream.isWriting) 
			{
				// Reads must use the same order as writes: position, AnimState, then HP.
				stream.SendNext(_Transform.position);

				stream.SendNext(AnimState);

				stream.SendNext(_EnemyVars.HP);
				
			} 
			else 
			{
				_Transform.position = (Vector3)stream.ReceiveNext();

				AnimState = (int)stream.ReceiveNext();

				_EnemyVars.HP = (float)stream.ReceiveNext();
			}
		}
	}
}
