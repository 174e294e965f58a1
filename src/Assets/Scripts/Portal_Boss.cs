/*
 * One static flag, PlayerIsPorting, which stays false until some code sets it.
 */
using UnityEngine;

public class Portal_Boss : MonoBehaviour
{
	public static bool PlayerIsPorting;
}
