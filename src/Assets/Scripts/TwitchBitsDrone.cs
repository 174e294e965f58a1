/*
 * Eases toward a point 4 units above ToFollow that circles it at radius 1.5, once every 2 seconds.
 * It stays put while ToFollow is null.
 */
using UnityEngine;

public class TwitchBitsDrone : MonoBehaviour
{
	public Transform ToFollow;
	public int Power;

	Transform _Transform;

	void Start ()
	{
		_Transform = transform;
	}

	void Update ()
	{
		if(ToFollow != null)
		{
			_Transform.position = Vector3.Lerp(_Transform.position, ToFollow.position + Vector3.up * 4 + Quaternion.Euler(0, 0, 360f * Mathf.Repeat(Time.time * 0.5f, 1)) * Vector3.right * 1.5f, 4 * Time.deltaTime);
		}
	}
}
