// Stand-in for Unity's Resources (UnityEngine): prefabs registered by the host, art read from the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly List<KeyValuePair<string, Object>> registered = new List<KeyValuePair<string, Object>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static void Register (string path, Object asset)
		{
			if (asset is GameObject g)
			{
				g.active = true;
				MarkAsset(g);
			}
			registered.Add(new KeyValuePair<string, Object>(path.Trim('/'), asset));
		}

		static void MarkAsset (GameObject g)
		{
			g.asset = true;
			foreach (Transform child in g.transform.children)
				MarkAsset(child.gameObject);
		}

		public static Object Load (string path) { return Load(path, typeof(Object)); }

		public static T Load<T> (string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load (string path, Type systemTypeInstance)
		{
			path = path.Trim('/');
			for (int i = registered.Count - 1; i >= 0; i--)
				if (string.Equals(registered[i].Key, path, StringComparison.OrdinalIgnoreCase) && registered[i].Value != null && systemTypeInstance.IsInstanceOfType(registered[i].Value))
					return registered[i].Value;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string extension in new string[] { ".png", ".mat" })
			{
				Object asset = File.Exists(file + extension) ? LoadFile(file + extension, systemTypeInstance) : null;
				if (asset != null)
					return asset;
			}
			return null;
		}

		public static Object[] LoadAll (string path, Type systemTypeInstance)
		{
			path = path.Trim('/');
			List<Object> found = new List<Object>();
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					Object asset = LoadFile(file, systemTypeInstance);
					if (asset != null)
						found.Add(asset);
				}
			}
			foreach (KeyValuePair<string, Object> entry in registered)
				if (entry.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase) && entry.Value != null && systemTypeInstance.IsInstanceOfType(entry.Value))
					found.Add(entry.Value);
			return found.ToArray();
		}

		static Object LoadFile (string file, Type type)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			Type made = extension == ".png" ? typeof(Texture2D) : extension == ".mat" ? typeof(Material) : null;
			if (made == null || !type.IsAssignableFrom(made))
				return null;
			if (!loaded.TryGetValue(file, out Object asset) || asset == null)
			{
				// A .mat file's contents are never read; it always becomes a Standard-shader
				// material named after the file, unlike Unity, which loads its saved properties.
				string name = Path.GetFileNameWithoutExtension(file);
				if (made == typeof(Texture2D))
				{
					// Only the width and height in the PNG header are read and no pixels are
					// loaded, unlike Unity, which imports the whole image.
					byte[] header = new byte[24];
					using (FileStream stream = File.OpenRead(file))
					{
						stream.ReadExactly(header, 0, 24);
					}
					asset = new Texture2D(BigEndian(header, 16), BigEndian(header, 20)) { name = name };
				}
				else
					asset = new Material(Shader.Find("Standard")) { name = name };
				loaded[file] = asset;
			}
			return asset;
		}

		static int BigEndian (byte[] bytes, int offset) { return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3]; }

		internal static void Clear ()
		{
			registered.Clear();
			loaded.Clear();
		}
	}
}
