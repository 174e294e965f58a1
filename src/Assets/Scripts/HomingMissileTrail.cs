/*
 * Once detached from its parent, shortens the trail time by 2 seconds per second and destroys it
 * at zero, so a 0.5 s trail is gone in 0.25 s.
 */
using UnityEngine;

public class HomingMissileTrail : MonoBehaviour
{
	Transform _Transform;

	TrailRenderer _TrailRenderer;




	void Start ()
	{
		_TrailRenderer = GetComponent<TrailRenderer>();
		_Transform = transform;
	}

	void Update ()
	{
		if(_Transform.parent == null)
		{
			_TrailRenderer.time = _TrailRenderer.time - 2 * Time.deltaTime;
			if(_TrailRenderer.time <= 0)
			{
				Destroy(gameObject);
			}
		}
	}
}
