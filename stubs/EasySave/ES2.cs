// Stand-in for Easy Save 2: a key-value store in real files under Application.persistentDataPath;
// "file?tag=key" keeps several tags in one file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
	static void Split(string identifier, out string path, out string tag)
	{
		int q = identifier.IndexOf("?tag=");
		string file = q < 0 ? identifier : identifier.Substring(0, q);
		tag = q < 0 ? "" : identifier.Substring(q + 5);
		path = Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file);
	}

	static Dictionary<string, JsonElement> ReadFile(string path)
	{
		if (!File.Exists(path))
		{
			return new Dictionary<string, JsonElement>();
		}
		return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path));
	}

	public static bool Exists(string identifier)
	{
		Split(identifier, out string path, out string tag);
		return ReadFile(path).ContainsKey(tag);
	}

	public static T Load<T>(string identifier)
	{
		Split(identifier, out string path, out string tag);
		if (!ReadFile(path).TryGetValue(tag, out var value))
		{
			throw new KeyNotFoundException("ES2: nothing saved under " + identifier);
		}
		return value.Deserialize<T>();
	}

	public static void Save<T>(T data, string identifier)
	{
		Split(identifier, out string path, out string tag);
		var values = ReadFile(path);
		values[tag] = JsonSerializer.SerializeToElement(data);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonSerializer.Serialize(values));
	}
}
