/*
 * Static helpers: FormNumber formats to one decimal place, and GetEnemyHitboxInRange finds the
 * nearest enemy hitbox collider inside a sphere, with optional filters for active enemies and line
 * of sight.
 */
using UnityEngine;

namespace MyFunctions
{
	public class MyFunctions
	{
		public static string FormNumber(float Number)
		{
			float Rounded = Mathf.Round(Number * 10) / 10f;
			// Replaces a negative zero, for example from rounding -0.04, with plain 0 before
			// formatting.
			if(Rounded == 0)
			{
				Rounded = 0;
			}
			return Rounded.ToString("0.0");
		}

		public static Transform GetEnemyHitboxInRange(Vector3 Pos, float Range, bool NeedsLineOfSight, bool OnlyActiveEnemies)
		{
			Transform Nearest = null;
			float NearestDistance = Range;

			foreach(Collider _Collider in Physics.OverlapSphere(Pos, Range, LayerMask.GetMask("EnemyHitBox")))
			{
				HitBox _HitBox = _Collider.GetComponent<HitBox>();
				if(_HitBox == null || _HitBox.Enemy == null)
				{
					continue;
				}
				if(OnlyActiveEnemies && !_HitBox.Enemy.GetComponent<EnemyVars>().IsActive)
				{
					continue;
				}
				if(NeedsLineOfSight && Physics.Linecast(Pos, _Collider.transform.position, LayerMask.GetMask("Default")))
				{
					continue;
				}

				// The overlap uses a 3D sphere, but the distance here drops z. Because of <=, a
				// hitbox exactly at Range still counts.
				float Distance = Vector2.Distance(Pos, _Collider.transform.position);
				if(Distance <= NearestDistance)
				{
					NearestDistance = Distance;
					Nearest = _Collider.transform;
				}
			}

			return Nearest;
		}
	}
}
