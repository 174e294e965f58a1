/*
 * Smoothing camera. Each LateUpdate eases the camera toward the local player plus Offset, adds a
 * random shake while Shake_Timer runs down, and pushes CameraGlitchTimer into
 * MyRgbSplit.Rnd_amount. The timers are static, so any code can start them, and Scene.New zeroes
 * them. Awake stores the Camera and MyRgbSplit in statics, so the last Cam to wake owns them.
 */
using UnityEngine;

public class Cam : MonoBehaviour
{
	public static Camera _Camera;
	public static MyRgbSplit _MyRgbSplit;

	public static float Shake_Timer;
	public static float Shake_Intensity;
	public static float EndingGlitchAmount;
	public static float CameraGlitchTimer;

	Transform _Transform;

	public Vector3 Offset = new Vector3(0, 3, -30);

	void Awake ()
	{
		_Transform = transform;
		_Camera = GetComponent<Camera>();
		_MyRgbSplit = GetComponent<MyRgbSplit>();
	}

	void LateUpdate ()
	{
		if(MainNetwork.MyPlayer != null)
		{
			// A factor of 5 × deltaTime closes about 8% of the gap per frame at 60 fps, so the
			// camera trails the player instead of snapping to it.
			_Transform.position = Vector3.Lerp(_Transform.position, MainNetwork.MyPlayer.position + Offset, 5 * Time.deltaTime);
		}

		if(Shake_Timer > 0)
		{
			// The Vector2 cast gives z = 0, so shake moves only x and y. With intensity 10 and 1 s
			// left, the offset is up to 1 unit, and it shrinks as the timer falls.
			_Transform.position = _Transform.position + (Vector3)Random.insideUnitCircle * Shake_Intensity * Shake_Timer * 0.1f;
			Shake_Timer = Mathf.Max(0, Shake_Timer - Time.deltaTime);
		}

		if(CameraGlitchTimer > 0)
		{
			// The split amount is raised to at least the remaining time, capped at 1.5. Once the
			// timer reaches 0, the next line forces the amount back to 0.
			_MyRgbSplit.Rnd_amount = Mathf.Max(_MyRgbSplit.Rnd_amount, Mathf.Clamp(CameraGlitchTimer, 0, 1.5f));
			CameraGlitchTimer = Mathf.Max(0, CameraGlitchTimer - Time.deltaTime);
			_MyRgbSplit.Rnd_amount = CameraGlitchTimer > 0 ? _MyRgbSplit.Rnd_amount : 0;
		}
	}
}
