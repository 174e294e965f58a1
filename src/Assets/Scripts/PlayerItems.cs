/*
 * An RPC that points the first HomingMissile_List entry with the given name at an enemy's main
 * hitbox, found by PhotonView ID. An unknown ID does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerItems : MonoBehaviour
{
	public static List<GameObject> HomingMissile_List = new List<GameObject>();

	[PunRPC]
	void HomingMissile_NewTarget(int EnemyViewID, string MissileName)
	{
		PhotonView Enemy = PhotonView.Find(EnemyViewID);
		if(Enemy == null)
		{
			return;
		}

		foreach(GameObject Missile in HomingMissile_List)
		{
			if(Missile != null && Missile.name == MissileName)
			{
				Missile.GetComponent<HomingMissile1>().Target = Enemy.GetComponent<EnemyVars>().Hitbox_Main;
				break;
			}
		}
	}
}
