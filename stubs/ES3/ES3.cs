// Stand-in for Easy Save 3's ES3: each key's value kept as JSON in the settings' file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES3
{
	static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	public static void Save<T> (string key, T value, ES3Settings settings)
	{
		JsonObject file = Read(settings) ?? new JsonObject();
		// Each key maps straight to its value's JSON here, while Easy Save 3 stores each key as an
		// object holding a type name and the value.
		file[key] = JsonSerializer.SerializeToNode(value, Options);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(settings.FullPath)));
		File.WriteAllText(settings.FullPath, file.ToJsonString(Options));
	}

	public static T Load<T> (string key, ES3Settings settings)
	{
		JsonObject file = Read(settings);
		if (file == null || !file.ContainsKey(key))
		{
			throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + settings.FullPath + "\".");
		}
		return file[key].Deserialize<T>(Options);
	}

	public static T Load<T> (string key, T defaultValue, ES3Settings settings)
	{
		return KeyExists(key, settings) ? Load<T>(key, settings) : defaultValue;
	}

	public static bool KeyExists (string key, ES3Settings settings)
	{
		JsonObject file = Read(settings);
		return file != null && file.ContainsKey(key);
	}

	static JsonObject Read (ES3Settings settings)
	{
		return File.Exists(settings.FullPath) ? JsonNode.Parse(File.ReadAllText(settings.FullPath)) as JsonObject : null;
	}
}
