/*
 * Once DoStartType0 sets State 1, the object's scale grows linearly from its start by half the
 * start size per second, reaching 2× after 2 s. Start registers it in LevelMaster.LevelObjects.
 */
using UnityEngine;

public class GlitchWorldInfection : MonoBehaviour
{
	Transform _Transform;

	public int State;

	Vector3 StartScale;

	float SpreadVal;



	void Start ()
	{
		_Transform = transform;

		StartScale = _Transform.localScale;

		LevelMaster.LevelObjects.Add(gameObject);
	}

	void Update ()
	{
		if(State == 1)
		{
			SpreadVal = SpreadVal + 0.5f * Time.deltaTime;
			_Transform.localScale = StartScale * (1 + SpreadVal);
		}
	}

	[PunRPC]
	void DoStartType0()
	{
		State = 1;
	}
}
