/*
 * Projectile that moves along Dir at Speed, grows from 0 toward Size at GrowSpeed, and spins
 * RotateSpeed degrees per second. It ends on whichever comes first: touching a player owned by
 * this client, a Default-layer hit along its step, or DestroyTime running out.
 */
using UnityEngine;

public class NewProjectile : MonoBehaviour
{
	Transform _Transform;

	Renderer _Renderer;

	public Color _Color = Color.white;

	public Vector3 Dir = Vector3.right;
	public float Speed;
	public float Size = 1;
	public float GrowSpeed;
	public float RotateSpeed;

	public float DestroyTime = 5;

	float CurrentSize;

	Vector3 LastPos;

	bool IsDone;



	void Start ()
	{
		_Transform = transform;

		_Renderer = GetComponent<Renderer>();
		_Renderer.material.color = _Color;

		CurrentSize = 0;
		_Transform.localScale = Vector3.zero;

		LastPos = _Transform.position;
	}

	void Update ()
	{
		if(IsDone)
		{
			return;
		}

		LastPos = _Transform.position;

		Vector3 Step = Dir * (Speed * Time.deltaTime);
		_Transform.Translate(Step, Space.World);

		CurrentSize = Mathf.MoveTowards(CurrentSize, Size, GrowSpeed * Time.deltaTime);
		_Transform.localScale = Vector3.one * CurrentSize;

		_Transform.Rotate(0, 0, RotateSpeed * Time.deltaTime);

		foreach(MyFunctions.PlayerComponents _Player in MainNetwork.PlayersComponents)
		{
			// The hit radius is half the current size plus 0.5; for example, size 1 gives 1. A
			// projectile still at size 0 hits within 0.5.
			if(_Player._PhotonView.isMine && Vector2.Distance(_Transform.position, _Player._Transform.position) < CurrentSize * 0.5f + 0.5f)
			{
				_Player._Player.TakeDmg();

				End();
				return;
			}
		}

		RaycastHit Hit;
		// Casts from the pre-move position across this frame's step, so a fast projectile cannot
		// pass a wall between two frames.
		if(Step.magnitude > 0 && Physics.Raycast(LastPos, Step, out Hit, Step.magnitude, LayerMask.GetMask("Default")))
		{
			End();
			return;
		}

		DestroyTime = DestroyTime - Time.deltaTime;
		if(DestroyTime <= 0)
		{
			End();
		}
	}

	void End()
	{
		IsDone = true;

		Destroy(gameObject);
	}
}
