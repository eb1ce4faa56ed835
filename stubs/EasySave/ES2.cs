// Stand-in for Easy Save 2: a key-value store in real files under Application.persistentDataPath;
// "file?tag=key" keeps several tags in one file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
	/// <summary>A file's path: under persistentDataPath unless rooted.</summary>
	internal static string FullPath(string file) => Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file);

	static void Split(string identifier, out string path, out string tag)
	{
		int q = identifier.IndexOf("?tag=");
		string file = q < 0 ? identifier : identifier.Substring(0, q);
		tag = q < 0 ? "" : identifier.Substring(q + 5);
		path = FullPath(file);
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

/// <summary>Writes values one after another into a file; Save commits them.</summary>
public class ES2Writer : System.IDisposable
{
	readonly string path;
	readonly MemoryStream buffer = new MemoryStream();

	/// <summary>The underlying writer.</summary>
	public BinaryWriter writer { get; }

	ES2Writer(string path)
	{
		this.path = path;
		writer = new BinaryWriter(buffer);
	}

	public static ES2Writer Create(string identifier) =>
		new ES2Writer(ES2.FullPath(identifier));

	/// <summary>
	/// Only string, int, float, bool and Vector3 are written here, and any other type throws, while
	/// Easy Save 2 also writes types such as Quaternion, Color, arrays and lists.
	/// </summary>
	public void Write<T>(T value)
	{
		writer.Write(typeof(T).Name);
		switch (value)
		{
			case string s: writer.Write(s); break;
			case int i: writer.Write(i); break;
			case float f: writer.Write(f); break;
			case bool b: writer.Write(b); break;
			case Vector3 v: writer.Write(v.x); writer.Write(v.y); writer.Write(v.z); break;
			default: throw new System.NotSupportedException("ES2Writer: " + typeof(T).Name);
		}
	}

	public void Save(bool checkForOverwrite)
	{
		writer.Flush();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, buffer.ToArray());
	}

	public void Dispose() => writer.Dispose();
}

/// <summary>Reads back, in the same order, what an ES2Writer wrote; a missing or corrupt file throws.</summary>
public class ES2Reader : System.IDisposable
{
	readonly BinaryReader reader;

	ES2Reader(string path)
	{
		reader = new BinaryReader(new MemoryStream(File.ReadAllBytes(path)));
	}

	public static ES2Reader Create(string identifier) =>
		new ES2Reader(ES2.FullPath(identifier));

	/// <summary>
	/// The same five types as Write are read here; any other type throws.
	/// </summary>
	public T Read<T>()
	{
		string type = reader.ReadString();
		if (type != typeof(T).Name)
		{
			throw new InvalidDataException("ES2Reader: expected " + typeof(T).Name + ", found " + type);
		}
		object value;
		if (typeof(T) == typeof(string)) value = reader.ReadString();
		else if (typeof(T) == typeof(int)) value = reader.ReadInt32();
		else if (typeof(T) == typeof(float)) value = reader.ReadSingle();
		else if (typeof(T) == typeof(bool)) value = reader.ReadBoolean();
		else if (typeof(T) == typeof(Vector3)) value = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		else throw new System.NotSupportedException("ES2Reader: " + typeof(T).Name);
		return (T)value;
	}

	public void Dispose() => reader.Dispose();
}
