/*
 * Boss body whose scale is StartScale × pulse × form factor. DoScale pops the pulse to 1.3, and it
 * eases back to 1. After DoStartForm2 sets State 2, the form factor grows toward 2 at 1 per
 * second, so a pulse at full form gives 2.6×. Start registers the object in
 * LevelMaster.LevelObjects.
 */
using UnityEngine;

public class FinalGlitch_Form1 : MonoBehaviour
{
	Transform _Transform;

	public int State;

	Vector3 StartScale;

	float ScalePulse = 1;
	float FormScale = 1;



	void Start ()
	{
		_Transform = transform;

		StartScale = _Transform.localScale;

		LevelMaster.LevelObjects.Add(gameObject);
	}

	void Update ()
	{
		ScalePulse = Mathf.Lerp(ScalePulse, 1, 8 * Time.deltaTime);

		if(State == 2)
		{
			FormScale = Mathf.MoveTowards(FormScale, 2, 1 * Time.deltaTime);
		}

		_Transform.localScale = StartScale * (ScalePulse * FormScale);
	}

	[PunRPC]
	void DoScale()
	{
		ScalePulse = 1.3f;
	}

	[PunRPC]
	void DoStartFight()
	{
		State = 1;

		print("FinalGlitch fight started");
	}

	[PunRPC]
	void DoStartForm2()
	{
		State = 2;

		print("FinalGlitch form 2 started");
	}
}
