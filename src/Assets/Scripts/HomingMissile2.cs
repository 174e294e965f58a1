/*
 * Copies the parent NewHomingMissile's color onto the missile body and, at 0.4 alpha, onto its
 * trail. Trail time is divided by the parent's speed, and the trail is detached on destroy so it
 * can outlive the missile.
 */
using UnityEngine;

public class HomingMissile2 : MonoBehaviour
{
	NewHomingMissile _NewHomingMissile;

	public Renderer _Renderer;

	public TrailRenderer _TrailRenderer;




	void Start ()
	{
		_NewHomingMissile = transform.parent.GetComponent<NewHomingMissile>();

		_Renderer.material.color = _NewHomingMissile._Color;
		_NewHomingMissile._Color.a = 0.4f;
		_TrailRenderer.material.color = _NewHomingMissile._Color;

		_TrailRenderer.time = _TrailRenderer.time * (1 / _NewHomingMissile._Speed);
	}

	void OnDestroy()
	{
		_TrailRenderer.transform.parent = null;
	}
}
