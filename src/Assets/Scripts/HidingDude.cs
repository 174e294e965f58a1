/*
 * Drives a stationary enemy that clings to the nearest surface and fires bursts of three
 * projectiles. Start adds an EnemyVars component with 10 HP and snaps the enemy onto a nearby
 * wall, floor or ceiling. Only the owning client runs the attack timer. It fires through an RPC so
 * every client spawns the projectiles, and OnPhotonSerializeView sends AnimState and HP so other
 * clients play the same animation.
 */
using UnityEngine;

public class HidingDude : MonoBehaviour
{
	PhotonView _PhotonView;

	EnemyVars _EnemyVars;

	Transform _Transform;
	public Renderer _Renderer;

	public Animation _Animation;

	public Transform AttackPivot;

	/// <summary>
	/// 0 plays idle and 1 plays look; on non-owners it is set only by the network stream.
	/// </summary>
	int AnimState;
	bool DoAttack;

	float AttackTimer = 0.5f;

	public AudioSource Audio_Attack;




	void Start()
	{
		_EnemyVars = gameObject.AddComponent<EnemyVars>();
		_EnemyVars.HP = 10;
		_EnemyVars._Renderer = new Renderer[] {_Renderer};

		_PhotonView = GetComponent<PhotonView>();

		_Transform = transform;

		_Animation["idle"].speed = 3f;
		_Animation["look"].speed = 2.3f;

		AttackPivot.GetComponent<Renderer>().enabled = false;

		// Casts 1 unit up, then down, left and right against the Default layer, and the first hit
		// wins. The z rotation turns local up away from the surface, so a ceiling hit gives -180.
		RaycastHit Hit;
		if(Physics.Raycast(_Transform.position, Vector3.up, out Hit, 1, LayerMask.GetMask("Default")))
		{
			_Transform.position = new Vector3(Hit.point.x, Hit.point.y, _Transform.position.z);
			_Transform.localEulerAngles = new Vector3(0, 0, -180);
		}
		else if(Physics.Raycast(_Transform.position, Vector3.down, out Hit, 1, LayerMask.GetMask("Default")))
		{
			_Transform.position = new Vector3(Hit.point.x, Hit.point.y, _Transform.position.z);
			_Transform.localEulerAngles = new Vector3(0, 0, 0);
		}
		else if(Physics.Raycast(_Transform.position, Vector3.left, out Hit, 1, LayerMask.GetMask("Default")))
		{
			_Transform.position = new Vector3(Hit.point.x, Hit.point.y, _Transform.position.z);
			_Transform.localEulerAngles = new Vector3(0, 0, -90);
		}
		else if(Physics.Raycast(_Transform.position, Vector3.right, out Hit, 1, LayerMask.GetMask("Default")))
		{
			_Transform.position = new Vector3(Hit.point.x, Hit.point.y, _Transform.position.z);
			_Transform.localEulerAngles = new Vector3(0, 0, 90);
		}
	}

	void Update ()
	{
		if(_PhotonView.isMine && _EnemyVars.IsActive)
		{
			AnimState = 0;

			// Once the timer reaches zero it keeps counting down even if the focused player moves
			// beyond 17 units, so a started attack always finishes.
			if(AttackTimer <= 0 || Vector2.Distance(_EnemyVars.FocusedPlayer.position, _Transform.position) < 17)
			{
				AttackTimer = AttackTimer - Time.deltaTime;
			}
			if(AttackTimer <= 0)
			{
				AnimState = 1;

				// DoAttack is rearmed only while the timer is positive, so each cycle fires once
				// at -0.15 s, then resets at -0.4 s to a new delay of 0.7 to 1.3 s.
				if(AttackTimer <= -0.15f && DoAttack)
				{
					DoAttack = false;

					_PhotonView.RPC("DoAttackProjectile", PhotonTargets.All, AttackPivot.position, Mathf.RoundToInt(Time.time * 1000));
				}
				if(AttackTimer <= -0.4f)
				{
					AttackTimer = 0.7f + Random.value * 0.6f;
				}
			}
			else
			{
				DoAttack = true;
			}
		}

		if(AnimState == 0)
		{
			_Animation.CrossFade("idle", 0.3f);
		}
		if(AnimState == 1)
		{
			_Animation.CrossFade("look", 0.3f);
		}
	}



	[PunRPC]
	void DoAttackProjectile(Vector3 start, int rnd)
	{
		Audio_Attack.pitch = Random.Range(0.8f, 1.2f);
		Audio_Attack.Play();

		Random.InitState(rnd);
		for(int i = 0; i < 3; i++)
		{
			GameObject ObjectNew = Instantiate(Resources.Load("NewProjectile"), start, Quaternion.identity) as GameObject;
			NewProjectile _NewProjectile = ObjectNew.GetComponent<NewProjectile>();
			_NewProjectile._Color = Color.Lerp(_EnemyVars._Renderer_DefaultColor, Color.white, 0.5f);
			// Directions are 0, 90 and 180 degrees from local right, turned into world space. On a
			// floor (rotation 0) the shots go right, up and left, and none go along local down
			// toward the surface.
			_NewProjectile.Dir = _Transform.TransformDirection(Quaternion.Euler(0, 0, 90 * i) * Vector3.right);
			_NewProjectile.Speed = 14;
			_NewProjectile.Size = 1.5f;
			_NewProjectile.GrowSpeed = 5;
			_NewProjectile.DestroyTime = 2;
		}
		Random.InitState(Mathf.RoundToInt(Time.time * 1000));
	}



	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if(_Transform != null)
		{
			if(stream.isWriting)
			{
				stream.SendNext(AnimState);
				stream.SendNext(_EnemyVars.HP);
			}
			else
			{
				AnimState = (int)stream.ReceiveNext();
				_EnemyVars.HP = (float)stream.ReceiveNext();
			}
		}
	}
}
