/*
 * Shows "Drop Coins X" with the coin count and a countdown of 2 seconds from StartTime, then hides
 * itself; Start also hides it on creation.
 */
using MyFunctions;
using UnityEngine;

public class CoinDropText : MonoBehaviour {
	private TextMesh _TextMesh;
	public float StartTime;
	public int Coins;

	
	private void Start ()
	{
		_TextMesh = GetComponent<TextMesh> ();
		gameObject.SetActive (false);
	}

	private void Update ()
	{
		_TextMesh.text = "Drop Coins X" + Coins.ToString () + "\n[" + MyFunctions.MyFunctions.FormNumber((2f - (Time.time - StartTime))) + "]";
		if (Time.time >= StartTime + 2) 
		{
			gameObject.SetActive(false);
		}
	}
}
