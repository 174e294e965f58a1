/*
 * Once DoStartFlyAway sets State 1, the object accelerates at 20 units/s² up and to the right.
 * After 3 seconds the client that owns its PhotonView destroys it over the network. IsDestroyed
 * keeps that to a single attempt on every client. Start registers it in LevelMaster.LevelObjects.
 */
using UnityEngine;

public class FinalGlitch_Virus : MonoBehaviour
{
	PhotonView _PhotonView;

	Transform _Transform;

	public int State;

	float FlySpeed;
	float FlyAwayTimer = 3;

	bool IsDestroyed;



	void Start ()
	{
		_PhotonView = GetComponent<PhotonView>();

		_Transform = transform;

		LevelMaster.LevelObjects.Add(gameObject);
	}

	void Update ()
	{
		if(State == 1)
		{
			FlySpeed = FlySpeed + 20 * Time.deltaTime;
			_Transform.Translate((Vector3.up + Vector3.right * 0.5f) * (FlySpeed * Time.deltaTime), Space.World);

			FlyAwayTimer = FlyAwayTimer - Time.deltaTime;
			if(FlyAwayTimer <= 0 && !IsDestroyed)
			{
				IsDestroyed = true;

				if(_PhotonView.isMine)
				{
					PhotonNetwork.Destroy(gameObject);
				}
			}
		}
	}

	[PunRPC]
	void DoStartFlyAway()
	{
		State = 1;
	}
}
