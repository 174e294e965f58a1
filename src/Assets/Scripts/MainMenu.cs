/*
 * One static flag, Open, is shared through the class itself.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public static bool Open;
}
