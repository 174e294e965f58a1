/*
 * Glitch overlay that hops around Target. Every 0.05–0.15 s it moves to a random point within 4
 * units of Target in x/y. It also rescales its x by 0.2–2.5 and its y by 0.1–1.5 of its starting
 * scale. It destroys itself once Target is gone.
 */
using UnityEngine;

public class GlitchPlane : MonoBehaviour
{
	Transform _Transform;

	public Transform Target;

	Vector3 StartScale;

	float JumpTimer;

	float JitterRange = 4;



	void Start ()
	{
		_Transform = transform;

		StartScale = _Transform.localScale;

		// Target must already be set here, because Jump reads its position directly.
		Jump();
	}

	void Update ()
	{
		if(Target == null)
		{
			Destroy(gameObject);
			return;
		}

		JumpTimer = JumpTimer - Time.deltaTime;
		if(JumpTimer <= 0)
		{
			Jump();
		}
	}

	void Jump()
	{
		JumpTimer = Random.Range(0.05f, 0.15f);

		Vector2 Offset = Random.insideUnitCircle * JitterRange;
		_Transform.position = Target.position + new Vector3(Offset.x, Offset.y, 0);

		_Transform.localScale = new Vector3(StartScale.x * Random.Range(0.2f, 2.5f), StartScale.y * Random.Range(0.1f, 1.5f), StartScale.z);
	}
}
