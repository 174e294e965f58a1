/*
 * Moves a missile that flies straight until a hitbox target is set, then steers toward it and
 * explodes on contact. Only the owning client searches for targets and deals damage; every client
 * runs the same flight and effects. On destruction it removes the first entry with its name from
 * PlayerItems.HomingMissile_List.
 */
using UnityEngine;

public class HomingMissile1 : MonoBehaviour
{
	public Transform Target;

	public bool isMine;

	public Color _Color;
	public Renderer _Renderer;

	public ParticleSystem _ParticleTrail;

	Transform _Transform;

	float Speed;

	float AliveTimer = 2;

	/// <summary>
	/// Starts negative, so turning stays at zero for the first third of a second of homing. It
	/// rises 1.5 per second, so after 1 s it allows 200 degrees per second.
	/// </summary>
	float HomingVal = -0.5f;



	void Start ()
	{
		_Transform = transform;

		_Transform.localEulerAngles = new Vector3(0, 0, 90);

		_Color.a = 0.4f;
		_Renderer.material.color = _Color;

		_ParticleTrail.startColor = _Color;
	}

	void Update ()
	{
		_Renderer.material.color = Color.Lerp(_Color, Color.white, 0.20f + Mathf.PingPong(Time.time * 3, 1) * 0.6f);

		if(Target != null)
		{
			HomingVal = HomingVal + 1.5f * Time.deltaTime;
			_Transform.rotation = Quaternion.RotateTowards(_Transform.rotation, Quaternion.Euler(0, 0, Mathf.Atan2(Target.position.y - _Transform.position.y, Target.position.x - _Transform.position.x) * Mathf.Rad2Deg), 200 * Mathf.Clamp(HomingVal, 0, 99) * Time.deltaTime);

			Speed = Speed + 1.1f * Time.deltaTime;
			// Speed is clamped to 1.2..3, so flight runs at 12 to 30 units per second; it only
			// grows while a target is set.
			_Transform.Translate(_Transform.TransformDirection(Vector3.right) * 10 * Mathf.Clamp(Speed, 1.2f, 3) * Time.deltaTime, Space.World);

			if(Vector2.Distance(_Transform.position, Target.position) < 1.5f)
			{
				EnemyVars _EnemyVars = Target.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
				if(isMine)
				{
					_EnemyVars.DealDamage(4);
				}
				_EnemyVars.DoHitEffect();

				GameObject Obj = Instantiate(Resources.Load("Missile_Explosion"), _Transform.position, Quaternion.identity) as GameObject;
				Obj.GetComponent<Missile_Explosion>()._Color = Color.Lerp(_Color, Color.white, 0.6f);
				Obj.GetComponent<Missile_Explosion>().ExploSize = 2;

				_ParticleTrail.Stop();
				_ParticleTrail.transform.parent = null;

				Destroy(gameObject);
			}
		}
		else
		{
			if(isMine)
			{
				Transform Target = MyFunctions.MyFunctions.GetEnemyHitboxInRange(_Transform.position, 20, false, true);
				if(Target != null)
				{
					// Sent every frame until Target is assigned, naming the missile by its
					// GameObject name.
					MainNetwork.MyPlayerPhotonView.RPC("HomingMissile_NewTarget", PhotonTargets.All, Target.GetComponent<HitBox>().Enemy.GetComponent<PhotonView>().viewID, gameObject.name);
				}
			}

			_Transform.Translate(_Transform.TransformDirection(Vector3.right) * 10 * Mathf.Clamp(Speed, 1.2f, 3) * Time.deltaTime, Space.World);
			AliveTimer = AliveTimer - Time.deltaTime;

			if(AliveTimer <= 0)
			{
				Destroy(gameObject);
			}
		}
	}

	void OnDestroy()
	{
		for(int i = 0; i < PlayerItems.HomingMissile_List.Count; i++)
		{
			if(PlayerItems.HomingMissile_List[i].name == gameObject.name)
			{
				PlayerItems.HomingMissile_List.RemoveAt(i);
				break;
			}
		}
	}
}
