/*
 * Spins its object about z at SpeedLerp × 180 degrees per second, so SpeedLerp 1 gives a half turn
 * each second.
 */
using UnityEngine;

public class Hub_Icon : MonoBehaviour
{
	Transform _Transform;

	public float SpeedLerp;



	void Start ()
	{
		_Transform = transform;
	}

	void Update ()
	{
		_Transform.Rotate(0, 0, SpeedLerp * 180 * Time.deltaTime);
	}
}
