/*
 * Shows a floating chat bubble that types its text in letter by letter, rises above where it
 * spawned, and shrinks away after a delay. Start word-wraps the TextMesh text into FullText and
 * empties the mesh. Update then reveals one more letter every 0.025 s and moves through scale
 * states 0 to 4. A non-NPC bubble that overlaps other UI-layer colliders sends those bubbles to
 * the shrink state, so newer messages replace older ones.
 */
using System;
using UnityEngine;

public class ChatMsg : MonoBehaviour {
	private Transform _Transform;
	private TextMesh _TextMesh;
	private Renderer _TextMesh_Renderer;
	private Vector3 StartPos;
	private BoxCollider _BoxCollider;
	private string FullText = string.Empty;
	public int MaxLineLength = 20;
	public int state;
	private float val;
	public bool IsShowingFullText;
	private float CurrentLetterToShow_Timer;
	private int CurrentLetterToShow;
	public bool IsNpcMsg;
	public float PushUp;
	public bool DontDestroy;
	public bool VillainText;

	private void Start () 
	{
		_Transform = transform;

		StartPos = _Transform.position;

		// Depth snaps to the nearest multiple of 100 and then moves back 20; z = 143 becomes 80.
		StartPos.z = Mathf.Round (_Transform.position.z / 100f) * 100f - 20f;
		_Transform.position = StartPos;

		_TextMesh = GetComponent<TextMesh> ();
		_TextMesh_Renderer = GetComponent<Renderer> ();

		string WrappedText = string.Empty;

		int CurrentLineLength = 0;

		foreach (char CurrentChar in _TextMesh.text) 
		{
			// && binds tighter than ||, so a '§' always starts a new line, while a space starts
			// one only once the line has reached MaxLineLength characters.
			if (CurrentLineLength >= MaxLineLength && CurrentChar == ' ' || CurrentChar == '§') 
			{
				WrappedText += "\n";
				CurrentLineLength = 0;
			} 
			else
			{
				WrappedText += CurrentChar;
			}
			CurrentLineLength ++;
		}

		FullText = WrappedText;
		_TextMesh.text = string.Empty;


		LevelMaster.LocalLevelObjects.Add (gameObject);

		// Text with '<' is shown whole at once, so the substring reveal cannot cut a rich-text tag
		// in two.
		if (FullText.Contains ("<")) 
		{
			CurrentLetterToShow = FullText.Length;
		}
	}
	
	private void Update () 
	{
		CurrentLetterToShow_Timer -= Time.deltaTime;
		if (CurrentLetterToShow_Timer <= 0f) 
		{
			CurrentLetterToShow_Timer = 0.025f;
			CurrentLetterToShow = Mathf.Clamp (CurrentLetterToShow + 1, 0, FullText.Length);
			if (CurrentLetterToShow == FullText.Length) 
			{
				IsShowingFullText = true;
			}

			if (IsShowingFullText) 
			{
				CurrentLetterToShow = FullText.Length;
			}

			// Hidden letters stay in the string with a fully transparent colour, so the layout and
			// bounds already match the full text.
			_TextMesh.text = "<color=#" + ColorUtility.ToHtmlStringRGB (_TextMesh.color) + ">" + FullText.Substring(0, CurrentLetterToShow) + "</color><color=#00000000>" + FullText.Substring (CurrentLetterToShow, FullText.Length - CurrentLetterToShow) + "</color>";

			if (!IsShowingFullText) 
			{
				// The collider is rebuilt each reveal step, so its bounds follow the text revealed
				// so far; one unit is added in depth so the overlap box has thickness.
				if (_BoxCollider != null) 
				{
					DestroyImmediate (_BoxCollider);
				}

				_BoxCollider = gameObject.AddComponent<BoxCollider> ();
				_BoxCollider.size = _BoxCollider.size + Vector3.forward;
			}
		}

		_Transform.position = Vector3.Lerp (_Transform.position, StartPos + Vector3.up * (2 + PushUp), Time.deltaTime * 3f);

		// Every other UI-layer collider hit is assumed to carry a ChatMsg and is set to state 3 to
		// shrink out.
		if (_BoxCollider != null && !IsNpcMsg && state != 3) 
		{
			var colliders = Physics.OverlapBox (_BoxCollider.bounds.center, _BoxCollider.bounds.extents, Quaternion.identity, LayerMask.GetMask ("UI"));
			if (colliders.Length > 1) 
			{
				foreach (Collider _Collider in colliders)
				{
					if (_Collider != _BoxCollider) 
					{
						_Collider.gameObject.GetComponent<ChatMsg> ().state = 3;
					}
				}
			}
		}

		if (state == 0) {
			val += Time.deltaTime * 10f + 1f;

			_Transform.localScale = Vector3.Lerp (Vector3.zero, Vector3.one * 1f, val);

			if (val >= 1f) {
				val = 0f;
				state = 1;
			}
		}

		if (state == 1) {
			val += Time.deltaTime * 3f;

			_Transform.localScale = Vector3.Lerp (Vector3.one * 1f, Vector3.one * 1f, val);

			if (val >= 1f) {
				val = 1f;
				state = 2;
			}
		}

		// State 1 ends with val at 1, so a non-NPC bubble waits about 4 seconds here; NPC bubbles
		// stay until another script changes state.
		if (state == 2) 
		{
			if (!IsNpcMsg) {
				val += Time.deltaTime;

				if (val >= 5f) {
					val = 1f; state = 3;
				}
			}
		}

		if (state == 3) 
		{
			if (!DontDestroy) {
				// Starting from 1 at 6 per second, the shrink takes about 0.17 s before the object
				// is destroyed.
				val -= 6f * Time.deltaTime;
				if (val <= 0f) {
					state = 4; Destroy (gameObject);
				}

				_Transform.localScale = Vector3.Lerp (Vector3.zero, Vector3.one * 1f, val);
			}
		}

		if (VillainText)
		{
			while (_TextMesh_Renderer.bounds.center.x - _TextMesh_Renderer.bounds.extents.x - 5f < Cam._Camera.ScreenToWorldPoint(new Vector3(0, 0, Cam._Camera.nearClipPlane)).x && _Transform.localScale.x > 0f)
			{
				_Transform.localScale = _Transform.localScale - Vector3.one * 0.1f * Time.deltaTime;
			}
		}
	}
}
