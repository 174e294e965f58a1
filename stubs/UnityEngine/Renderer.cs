// Stand-in for Unity's Renderer family and TextMesh (UnityEngine): per-renderer material instances, bounds from scale or from text.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum SkinQuality
	{
		Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4
	}

	public enum TextAlignment
	{
		Left, Center, Right
	}

	public class Renderer : Component
	{
		Material[] slots = new Material[0];
		bool[] owned = new bool[0];

		public bool enabled { get; set; } = true;

		public Material material
		{
			get
			{
				if (slots.Length == 0)
					sharedMaterial = null;
				return Own(0);
			}
			set
			{
				if (slots.Length == 0)
				{
					slots = new Material[1];
					owned = new bool[1];
				}
				slots[0] = value;
				owned[0] = true;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < slots.Length; i++)
					Own(i);
				return (Material[])slots.Clone();
			}
			set
			{
				slots = (Material[])value.Clone();
				owned = new bool[slots.Length];
			}
		}

		public Material sharedMaterial
		{
			get { return slots.Length > 0 ? slots[0] : null; }
			set
			{
				if (slots.Length == 0)
				{
					slots = new Material[1];
					owned = new bool[1];
				}
				slots[0] = value;
				owned[0] = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])slots.Clone(); }
			set
			{
				slots = (Material[])value.Clone();
				owned = new bool[slots.Length];
			}
		}

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// The stub has no mesh, so bounds are an oriented box of lossyScale times
				// LocalSize (a unit cube or a text estimate) at the transform position; Unity uses
				// the renderer's real geometry.
				Vector3 half = Vector3.Scale(new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)), LocalSize()) * 0.5f;
				return Bounds.Oriented(transform.position, transform.rotation, half);
			}
		}

		Material Own (int i)
		{
			if (!owned[i])
			{
				Material shared = slots[i] ?? Material.DefaultMaterial;
				slots[i] = new Material(shared) { name = shared.name + " (Instance)" };
				owned[i] = true;
			}
			return slots[i];
		}

		internal Vector3 LocalSize ()
		{
			TextMesh text = GetComponent<TextMesh>();
			return text != null ? text.LocalSize() : Vector3.one;
		}

		internal override Object Copy ()
		{
			Renderer copy = (Renderer)base.Copy();
			copy.slots = (Material[])slots.Clone();
			copy.owned = new bool[slots.Length];
			return copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public SkinQuality quality { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class TextMesh : Component
	{
		static readonly Regex tags = new Regex("</?(size|color|b|i|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);
		string content = string.Empty;

		public string text { get { return content; } set { content = value ?? string.Empty; } }
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		internal static string Plain (string richText) { return tags.Replace(richText ?? string.Empty, string.Empty); }

		internal Vector3 LocalSize ()
		{
			string plain = Plain(content);
			if (plain.Length == 0)
				return Vector3.zero;
			string[] lines = plain.Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			// Text size is estimated from character and line counts, not measured from the font's
			// glyphs as Unity does.
			float unit = (fontSize > 0 ? fontSize : 13) * characterSize;
			return new Vector3(longest * unit * 0.05f, lines.Length * unit * 0.1f, 0f);
		}
	}
}
