// Stand-in for Unity's Color and ColorUtility (UnityEngine): RGBA floats, HSV conversion, html strings.
using System;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color (float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

		public static Color Lerp (Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color HSVToRGB (float H, float S, float V)
		{
			if (S == 0f)
				return new Color(V, V, V, 1f);
			if (V == 0f)
				return black;
			H *= 6f;
			int sector = (int)Math.Floor(H);
			float t = H - (float)Math.Floor(H);
			float p = V * (1f - S), q = V * (1f - S * t), u = V * (1f - S * (1f - t));
			switch (sector)
			{
				case 0: case 6: return new Color(V, u, p);
				case 1: return new Color(q, V, p);
				case 2: return new Color(p, V, u);
				case 3: return new Color(p, q, V);
				case 4: return new Color(u, p, V);
				default: return new Color(V, p, q);
			}
		}

		public static void RGBToHSV (Color rgbColor, out float H, out float S, out float V)
		{
			if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r)
				ToHSV(4f, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
			else if (rgbColor.g > rgbColor.r)
				ToHSV(2f, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
			else
				ToHSV(0f, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
		}

		static void ToHSV (float offset, float dominant, float c1, float c2, out float H, out float S, out float V)
		{
			V = dominant;
			H = S = 0f;
			if (V == 0f)
				return;
			float diff = V - Math.Min(c1, c2);
			S = diff != 0f ? diff / V : 0f;
			H = (offset + (diff != 0f ? (c1 - c2) / diff : c1 - c2)) / 6f;
			if (H < 0f)
				H += 1f;
		}

		public static Color operator + (Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator - (Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static Color operator * (Color a, Color b) { return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a); }
		public static Color operator * (Color a, float f) { return new Color(a.r * f, a.g * f, a.b * f, a.a * f); }
		public static Color operator * (float f, Color a) { return new Color(a.r * f, a.g * f, a.b * f, a.a * f); }
		public static Color operator / (Color a, float f) { return new Color(a.r / f, a.g / f, a.b / f, a.a / f); }

		public static bool operator == (Color a, Color b)
		{
			float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b, da = a.a - b.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}

		public static bool operator != (Color a, Color b) { return !(a == b); }
		public override bool Equals (object other) { return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a); }
		public override int GetHashCode () { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
	}

	public static class ColorUtility
	{
		public static string ToHtmlStringRGB (Color color) { return Byte(color.r) + Byte(color.g) + Byte(color.b); }
		static string Byte (float f) { return ((int)Math.Round(Mathf.Clamp01(f) * 255f)).ToString("X2"); }
	}
}
