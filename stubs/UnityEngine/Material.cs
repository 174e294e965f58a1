// Stand-in for Unity's Material, Shader, Texture, Texture2D and Font (UnityEngine): named property bags, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		static Material defaultMaterial;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material (Shader shader)
		{
			this.shader = shader;
			colors["_Color"] = Color.white;
		}

		public Material (Material source)
		{
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		internal static Material DefaultMaterial
		{
			get
			{
				if (defaultMaterial == null)
					defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
				return defaultMaterial;
			}
		}

		internal static void ClearDefault () { defaultMaterial = null; }
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>
		/// mainTexture always maps to _MainTex here, while in Unity it follows the shader's main
		/// texture property.
		/// </summary>
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor (string name, Color value) { colors[name] = value; }
		public Color GetColor (string name) { return colors.TryGetValue(name, out Color c) ? c : default(Color); }
		public void SetFloat (string name, float value) { floats[name] = value; }
		public float GetFloat (string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
		public void SetTexture (string name, Texture value) { textures[name] = value; }
		public Texture GetTexture (string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
		internal override Object Copy () { return new Material(this); }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		Shader () { }

		/// <summary>
		/// Any name yields a shader here, created and cached on first use, whereas Unity's
		/// Shader.Find returns null for a name it cannot find.
		/// </summary>
		public static Shader Find (string name)
		{
			if (!shaders.TryGetValue(name, out Shader s))
			{
				s = new Shader { name = name };
				shaders[name] = s;
			}
			return s;
		}
	}

	public class Texture : Object
	{
		internal int w;
		internal int h;

		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		static Texture2D white;

		public Texture2D (int width, int height)
		{
			w = width;
			h = height;
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (white == null)
					white = new Texture2D(4, 4) { name = "UnityWhite" };
				return white;
			}
		}
	}

	public sealed class Font : Object
	{
		public Font () { }
	}
}
