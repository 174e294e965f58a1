/*
 * Message that registers with MainNetwork and hides itself on Awake. Once shown, it displays
 * UnlockedZone for 3 seconds, resets its timer and hides again.
 */
using UnityEngine;

public class ZoneUnlockMsg : MonoBehaviour
{
	public static int UnlockedZone;

	TextMesh _TextMesh;
	float ShowTimer;

	void Awake ()
	{
		_TextMesh = GetComponent<TextMesh>();
		MainNetwork._ZoneUnlockMsg = gameObject;
		gameObject.SetActive(false);
	}

	void Update ()
	{
		_TextMesh.text = "Zone " + UnlockedZone.ToString() + " unlocked";

		ShowTimer = ShowTimer + Time.deltaTime;
		if(ShowTimer >= 3)
		{
			ShowTimer = 0;
			gameObject.SetActive(false);
		}
	}
}
