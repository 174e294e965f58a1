/*
 * Explosion effect that grows from zero to ExploSize over Duration (0.3 s) while its alpha fades
 * from _Color's alpha to 0, then destroys itself.
 */
using UnityEngine;

public class Missile_Explosion : MonoBehaviour
{
	Transform _Transform;

	Renderer _Renderer;

	public Color _Color = Color.white;
	public float ExploSize = 1;

	float Val;

	float Duration = 0.3f;



	void Start ()
	{
		_Transform = transform;

		_Renderer = GetComponent<Renderer>();

		_Transform.localScale = Vector3.zero;

		SetColor();
	}

	void Update ()
	{
		Val = Mathf.Clamp01(Val + Time.deltaTime / Duration);

		_Transform.localScale = Vector3.one * Mathf.Lerp(0, ExploSize, Val);

		SetColor();

		if(Val >= 1)
		{
			Destroy(gameObject);
		}
	}

	void SetColor()
	{
		Color _FadeColor = _Color;
		// At Val 0.5, a starting alpha of 1 gives 0.5.
		_FadeColor.a = Mathf.Lerp(_Color.a, 0, Val);
		_Renderer.material.color = _FadeColor;
	}
}
