/*
 * Makes its object rise 2 units per second and fade out over one second, then destroys it.
 */
using UnityEngine;

public class ItemStatTextFade : MonoBehaviour
{
	Transform _Transform;
	Renderer _Renderer;

	float FadeTimer = 1;

	void Start ()
	{
		_Transform = transform;
		_Renderer = GetComponent<Renderer>();
	}

	void Update ()
	{
		_Transform.position = _Transform.position + Vector3.up * 2 * Time.deltaTime;

		FadeTimer -= Time.deltaTime;

		Color _Color = _Renderer.material.color;
		// Min never raises alpha, so a material starting at 0.5 stays at 0.5 until FadeTimer falls
		// below it.
		_Color.a = Mathf.Min (_Color.a, Mathf.Clamp01 (FadeTimer));
		_Renderer.material.color = _Color;

		if (FadeTimer <= 0)
		{
			Destroy (gameObject);
		}
	}
}
