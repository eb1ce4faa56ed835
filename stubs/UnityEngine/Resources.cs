// Stand-in for Unity's Resources folder: layout files become prefabs, text files TextAssets, art without a
// file a blank placeholder, graph files the assets that read them; unknown paths give null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>An asset that fills itself from the text of its resource file (graphs).</summary>
	public interface IResourceText
	{
		void LoadFromText(string text);
	}

	public static class Resources
	{
		static readonly Dictionary<(Type, string), Object> cache = new Dictionary<(Type, string), Object>();

		static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			var key = (typeof(T), path);
			if (!cache.TryGetValue(key, out var asset))
			{
				asset = LoadAsset(typeof(T), path);
				cache[key] = asset;
			}
			return (T)asset;
		}

		static string FindFile(string path, params string[] extensions)
		{
			foreach (var ext in extensions)
			{
				string file = Path.Combine(Root, path + ext);
				if (File.Exists(file))
				{
					return file;
				}
			}
			return null;
		}

		static Object LoadAsset(Type type, string path)
		{
			if (type == typeof(GameObject))
			{
				string file = FindFile(path, ".txt");
				return file == null ? null : Layout.Parse(File.ReadAllLines(file), Path.GetFileName(path));
			}
			if (type == typeof(TextAsset))
			{
				// Unity also reads text assets from other extensions such as .bytes, .xml and
				// .csv, but those give null here.
				string file = FindFile(path, ".json", ".txt");
				return file == null ? null : new TextAsset { text = File.ReadAllText(file), name = Path.GetFileName(path) };
			}
			if (typeof(IResourceText).IsAssignableFrom(type))
			{
				string file = FindFile(path, ".json");
				if (file == null)
				{
					return null;
				}
				var asset = (Object)Activator.CreateInstance(type);
				asset.name = Path.GetFileName(path);
				((IResourceText)asset).LoadFromText(File.ReadAllText(file));
				return asset;
			}
			// A blank object is made for any path, whether or not anything is stored there, and it
			// is then cached. Unity returns null when no asset is found.
			if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material) || type == typeof(Texture))
			{
				var art = (Object)Activator.CreateInstance(type);
				art.name = Path.GetFileName(path);
				return art;
			}
			return null;
		}
	}

	/// <summary>
	/// Reads a layout: one object a line, two spaces of indent a level,
	/// <c>NAME [Component ...] [pos=X,Y,Z] [rot=X,Y,Z] [layer=NAME] [inactive] [Component.member=value ...]</c>.
	/// </summary>
	public static class Layout
	{
		static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		public static GameObject Parse(string[] lines, string rootName)
		{
			bool wasLoading = HostLoop.loadingAsset;
			HostLoop.loadingAsset = true;
			try
			{
				var stack = new List<GameObject>();
				GameObject root = null;
				foreach (var raw in lines)
				{
					if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#"))
					{
						continue;
					}
					int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
					var tokens = Tokenize(raw.Trim());
					var go = new GameObject(tokens[0]);
					if (depth == 0)
					{
						root = go;
					}
					else
					{
						go.transform.SetParent(stack[depth - 1].transform, false);
					}
					if (stack.Count > depth)
					{
						stack.RemoveRange(depth, stack.Count - depth);
					}
					stack.Add(go);
					foreach (var token in tokens.Skip(1))
					{
						Apply(go, token);
					}
				}
				if (root != null && rootName != null)
				{
					root.name = rootName;
				}
				return root;
			}
			finally
			{
				HostLoop.loadingAsset = wasLoading;
			}
		}

		static List<string> Tokenize(string line)
		{
			var tokens = new List<string>();
			var current = new System.Text.StringBuilder();
			bool quoted = false;
			foreach (char ch in line)
			{
				if (ch == '"')
				{
					quoted = !quoted;
				}
				else if (ch == ' ' && !quoted)
				{
					if (current.Length > 0)
					{
						tokens.Add(current.ToString());
						current.Clear();
					}
				}
				else
				{
					current.Append(ch);
				}
			}
			if (current.Length > 0)
			{
				tokens.Add(current.ToString());
			}
			return tokens;
		}

		static void Apply(GameObject go, string token)
		{
			int eq = token.IndexOf('=');
			if (token == "inactive")
			{
				go.SetActive(false);
			}
			else if (eq < 0)
			{
				AddComponent(go, ResolveType(token));
			}
			else
			{
				string key = token.Substring(0, eq);
				string value = token.Substring(eq + 1);
				if (key == "pos")
				{
					go.transform.localPosition = ParseVector(value);
				}
				else if (key == "layer")
				{
					go.layer = LayerMask.NameToLayer(value);
				}
				else if (key == "rot")
				{
					go.transform.localRotation = Quaternion.Euler(ParseVector(value));
				}
				else
				{
					int dot = key.IndexOf('.');
					Type type = ResolveType(key.Substring(0, dot));
					var component = go.components.FirstOrDefault(c => type.IsInstanceOfType(c)) ?? AddComponent(go, type);
					if (component is UnityEngine.UI.Toggle toggle && key.EndsWith(".group"))
					{
						toggle.group = FindGroup(go, value);
						return;
					}
					SetMember(component, key.Substring(dot + 1), value);
				}
			}
		}

		static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(RectTransform))
			{
				return go.UseRectTransform();
			}
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = go;
			go.components.Add(c);
			return c;
		}

		/// <summary>The ToggleGroup on the nearest ancestor of that name.</summary>
		static UnityEngine.UI.ToggleGroup FindGroup(GameObject go, string name)
		{
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				if (t.gameObject.name == name)
				{
					return t.gameObject.GetComponent<UnityEngine.UI.ToggleGroup>() ?? (UnityEngine.UI.ToggleGroup)AddComponent(t.gameObject, typeof(UnityEngine.UI.ToggleGroup));
				}
			}
			throw new ArgumentException("Layout: no toggle group " + name);
		}

		static Type ResolveType(string name)
		{
			if (!componentTypes.TryGetValue(name, out var type))
			{
				type = FindType(name);
				if (type == null)
				{
					// The game's assembly may not be loaded yet.
					foreach (var dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
					{
						try { Assembly.LoadFrom(dll); } catch (BadImageFormatException) { }
					}
					type = FindType(name);
				}
				componentTypes[name] = type ?? throw new ArgumentException("Layout: unknown component " + name);
			}
			return type;
		}

		static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
				.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
		}

		static void SetMember(object target, string member, string value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				var field = t.GetField(member, flags);
				if (field != null)
				{
					field.SetValue(target, Convert(value, field.FieldType));
					return;
				}
				var prop = t.GetProperty(member, flags);
				if (prop != null && prop.CanWrite)
				{
					prop.SetValue(target, Convert(value, prop.PropertyType));
					return;
				}
			}
			throw new ArgumentException("Layout: unknown member " + member + " on " + target.GetType().Name);
		}

		static object Convert(string value, Type type)
		{
			if (type == typeof(string))
			{
				return value;
			}
			if (type == typeof(Vector3))
			{
				return ParseVector(value);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, value, true);
			}
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static Vector3 ParseVector(string value)
		{
			var p = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
			return new Vector3(p[0], p[1], p.Length > 2 ? p[2] : 0f);
		}
	}
}
