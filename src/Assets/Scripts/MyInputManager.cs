/*
 * Polls the keyboard each frame into static arrays with four player slots. Only slot 0 is written:
 * the arrow/WASD direction, Enter and Space presses, and input type 0.
 */
using UnityEngine;

public class MyInputManager : MonoBehaviour
{
	public static Vector2[] Input_MoveDir = new Vector2[4];
	public static bool[] Input_ConfirmDown = new bool[4];
	public static bool[] Input_JumpDown = new bool[4];
	public static int[] PlayerInputType = new int[4];

	void Update ()
	{
		Vector2 MoveDir = Vector2.zero;
		// Opposite keys cancel, so A plus D gives x 0. Diagonals are not normalized, so W plus D
		// gives (1, 1).
		if(Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
		{
			MoveDir.x = MoveDir.x - 1;
		}
		if(Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
		{
			MoveDir.x = MoveDir.x + 1;
		}
		if(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
		{
			MoveDir.y = MoveDir.y + 1;
		}
		if(Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
		{
			MoveDir.y = MoveDir.y - 1;
		}

		Input_MoveDir[0] = MoveDir;
		Input_ConfirmDown[0] = Input.GetKeyDown(KeyCode.Return);
		Input_JumpDown[0] = Input.GetKeyDown(KeyCode.Space);
		PlayerInputType[0] = 0;
	}
}
