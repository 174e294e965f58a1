// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUIStyle, GUIContent, GUISkin, GUIUtility, Rect; records the labels drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill, ScaleAndCrop, ScaleToFit
	}

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public struct Rect
	{
		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
	}

	public class GUIContent
	{
		public GUIContent (string text) { this.text = text; }
		public string text { get; set; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }

		/// <summary>
		/// Only an estimate in this stub: each character is taken as half the font size wide, each
		/// line as 1.15 times the font size (13 when fontSize is 0). Unity measures the real
		/// glyphs.
		/// </summary>
		public float CalcHeight (GUIContent content, float width)
		{
			float size = fontSize > 0 ? fontSize : 13;
			int lines = 0;
			foreach (string line in TextMesh.Plain(content.text).Split('\n'))
				lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * size * 0.5f / width)) : 1;
			return lines * (float)Math.Ceiling(size * 1.15f);
		}
	}

	public sealed class GUISkin : Object
	{
		public Font font { get; set; }
		public GUIStyle label { get; set; } = new GUIStyle();
	}

	public static class GUI
	{
		static GUISkin defaultSkin = new GUISkin();
		static GUISkin currentSkin = defaultSkin;

		public static readonly List<string> Drawn = new List<string>();
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static GUISkin skin
		{
			get { return currentSkin; }
			set { currentSkin = value ?? defaultSkin; }
		}

		public static void Label (Rect position, string text) { Label(position, text, skin.label); }
		/// <summary>
		/// This stub draws nothing; it only appends the text to Drawn and ignores position and
		/// style.
		/// </summary>
		public static void Label (Rect position, string text, GUIStyle style) { Drawn.Add(text); }
		public static void DrawTexture (Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image == null)
				Debug.LogWarning("null texture passed to GUI.DrawTexture");
		}

		internal static void BeginCall ()
		{
			color = Color.white;
			matrix = Matrix4x4.identity;
			currentSkin = defaultSkin;
		}

		internal static void Clear ()
		{
			Drawn.Clear();
			defaultSkin = new GUISkin();
			BeginCall();
			depth = 0;
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot (float angle, Vector2 pivotPoint)
		{
			Matrix4x4 turn = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one);
			GUI.matrix = turn * GUI.matrix;
		}
	}
}
