/*
 * Draws full-screen black overlays from static fade values: the villain fade at half its alpha,
 * then the ending fade on top of it.
 */
using UnityEngine;

public class IngameGui : MonoBehaviour
{
	public static float VillainOverrideGui;
	public static float VillainBlackFadeAlpha;
	public static float EndingBlackFade;

	void OnGUI ()
	{
		// A lower GUI.depth draws in front of GUI code with higher depth values.
		GUI.depth = -10;

		if(VillainBlackFadeAlpha > 0)
		{
			GUI.color = new Color(0, 0, 0, VillainBlackFadeAlpha * 0.5f);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		}

		if(EndingBlackFade > 0)
		{
			GUI.color = new Color(0, 0, 0, EndingBlackFade);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		}

		// Restores white so later GUI drawing in the frame is not tinted black.
		GUI.color = Color.white;
	}
}
