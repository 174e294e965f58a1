/*
 * Disables its collider on Awake, then in Start adds itself to the Enemy's EnemyVars hitbox list,
 * and also sets itself as the main hitbox when flagged.
 */
using UnityEngine;

public class HitBox : MonoBehaviour
{
	public Transform Enemy;

	public bool Hitbox_Main;

	void Awake()
	{
		GetComponent<Collider>().enabled = false;
	}

	void Start ()
	{
		Enemy.GetComponent<EnemyVars>().HitBox_List.Add(transform);
		if(Hitbox_Main)
		{
			Enemy.GetComponent<EnemyVars>().Hitbox_Main = transform;
		}
	}
}
