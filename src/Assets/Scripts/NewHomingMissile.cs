/*
 * Homing missile that reacquires the nearest active enemy hitbox within 20 units whenever it has
 * no target or the target's collider is disabled. It turns toward the target in the xy plane at
 * 360×_Speed degrees per second and flies forward at 10×_Speed. Within 1 unit of the target it
 * deals 1 damage and a hit effect, then destroys itself; otherwise it expires after 3 seconds.
 */
using UnityEngine;

public class NewHomingMissile : MonoBehaviour
{
	Transform _Transform;

	public Color _Color = Color.white;
	public float _Speed = 1;

	Transform Target;

	float AliveTimer = 3;

	bool IsDone;



	void Start ()
	{
		_Transform = transform;
	}

	void Update ()
	{
		// Destroy only takes effect at the end of the frame, so this flag stops any further update
		// work.
		if(IsDone)
		{
			return;
		}

		if(Target == null || !Target.GetComponent<Collider>().enabled)
		{
			Target = MyFunctions.MyFunctions.GetEnemyHitboxInRange(_Transform.position, 20, false, true);
		}

		if(Target != null)
		{
			float Angle = Mathf.Atan2(Target.position.y - _Transform.position.y, Target.position.x - _Transform.position.x) * Mathf.Rad2Deg;
			_Transform.rotation = Quaternion.RotateTowards(_Transform.rotation, Quaternion.Euler(0, 0, Angle), 360 * _Speed * Time.deltaTime);
		}

		_Transform.Translate(_Transform.right * (10 * _Speed * Time.deltaTime), Space.World);

		if(Target != null && Vector2.Distance(_Transform.position, Target.position) < 1)
		{
			EnemyVars _EnemyVars = Target.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
			_EnemyVars.DealDamage(1);
			_EnemyVars.DoHitEffect();

			IsDone = true;
			Destroy(gameObject);
			return;
		}

		AliveTimer = AliveTimer - Time.deltaTime;
		if(AliveTimer <= 0)
		{
			IsDone = true;
			Destroy(gameObject);
		}
	}
}
