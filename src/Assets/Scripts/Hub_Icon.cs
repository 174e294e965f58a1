using UnityEngine;

public class Hub_Icon : MonoBehaviour
{
	Transform _Transform;

	public float SpeedLerp;

	Vector3 StartPos;

	float BobTime;



	void Start ()
	{
		_Transform = transform;

		StartPos = _Transform.localPosition;
	}

	void Update ()
	{
		_Transform.Rotate(0, 0, SpeedLerp * 180 * Time.deltaTime);

		BobTime = BobTime + Time.deltaTime;
		_Transform.localPosition = StartPos + Vector3.up * (Mathf.Sin(BobTime * 2) * 0.1f);
	}
}
