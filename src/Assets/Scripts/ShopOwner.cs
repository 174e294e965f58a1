/*
 * Registers its GameObject in LevelMaster.LevelObjects on Start.
 */
using UnityEngine;

public class ShopOwner : MonoBehaviour
{
	public static int ItemBought;

	void Start ()
	{
		LevelMaster.LevelObjects.Add(gameObject);
	}
}
