/*
 * Outlines a TextMesh with PassesCount black child copies placed in a ring of radius Size.
 * LateUpdate keeps their text in step with the main text. Colour tags are rewritten to black so
 * coloured runs still outline in black.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class TextOutline : MonoBehaviour
{
	Transform _Transform;

	TextMesh _TextMesh;

	public int PassesCount = 8;
	public float Size = 0.3f;

	List<TextMesh> Outlines = new List<TextMesh>();

	string LastText;

	static Regex ColorTag = new Regex("<color=#[0-9a-fA-F]{6}>");



	void Start ()
	{
		_Transform = transform;

		_TextMesh = GetComponent<TextMesh>();

		Renderer _TextRenderer = GetComponent<Renderer>();

		for(int i = 0; i < PassesCount; i++)
		{
			GameObject Obj = new GameObject("TextOutline" + i.ToString());
			Obj.layer = gameObject.layer;

			Transform ObjTransform = Obj.transform;
			ObjTransform.parent = _Transform;
			ObjTransform.localRotation = Quaternion.identity;
			ObjTransform.localScale = Vector3.one;
			// Copy i sits at 360·i/PassesCount degrees; with 8 passes and Size 0.3, copy 2 sits at
			// (0, 0.3). Every copy is also 0.01 further along local z than the text.
			ObjTransform.localPosition = Quaternion.Euler(0, 0, 360f * i / PassesCount) * Vector3.right * Size + Vector3.forward * 0.01f;

			Obj.AddComponent<MeshRenderer>().sharedMaterial = _TextRenderer.sharedMaterial;
			TextMesh ObjTextMesh = Obj.AddComponent<TextMesh>();
			ObjTextMesh.font = _TextMesh.font;
			ObjTextMesh.fontSize = _TextMesh.fontSize;
			ObjTextMesh.characterSize = _TextMesh.characterSize;
			ObjTextMesh.anchor = _TextMesh.anchor;
			ObjTextMesh.alignment = _TextMesh.alignment;
			ObjTextMesh.color = Color.black;
			ObjTextMesh.text = string.Empty;

			Outlines.Add(ObjTextMesh);
		}
	}

	void LateUpdate ()
	{
		string Text = _TextMesh.text;
		// Copies update only when the text changes. A change to font size or character size alone
		// is not copied until the text changes too.
		if(Text == LastText)
		{
			return;
		}
		LastText = Text;

		// Only six-digit hex tags match, so other colour tags keep their colour.
		string OutlineText = ColorTag.Replace(Text, "<color=#000000>");

		foreach(TextMesh _Outline in Outlines)
		{
			_Outline.fontSize = _TextMesh.fontSize;
			_Outline.characterSize = _TextMesh.characterSize;
			_Outline.text = OutlineText;
		}
	}
}
