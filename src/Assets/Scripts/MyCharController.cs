/*
 * Moves the object by a motion vector, stopping Radius short of any Default-layer collider that a
 * ray along the motion hits.
 */
using UnityEngine;

public class MyCharController : MonoBehaviour
{
	public float Radius = 0.5f;

	public void Move(Vector3 Motion)
	{
		if(Motion == Vector3.zero)
		{
			return;
		}

		float Distance = Motion.magnitude;
		RaycastHit Hit;
		if(Physics.Raycast(transform.position, Motion.normalized, out Hit, Distance + Radius, LayerMask.GetMask("Default")))
		{
			Distance = Mathf.Max(0, Hit.distance - Radius);
		}

		transform.position = transform.position + Motion.normalized * Distance;
	}
}
