using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's strings in the chosen language, from Resources/Strings.json: an object of languages,
/// each an object of keys. A key missing in a language falls back to English, then to the key.
/// </summary>
public class LocalizationManager
{
	private static LocalizationManager instance;
	private readonly Dictionary<string, Dictionary<string, string>> strings;
	public const string LANGUAGE_PREF = "pref_language";

	private SystemLanguage language = SystemLanguage.English;
	private bool isGibberish;

	private LocalizationManager()
	{
		TextAsset data = Resources.Load<TextAsset>("Strings");
		strings = data == null ? new Dictionary<string, Dictionary<string, string>>() : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(data.text);
	}

	public static LocalizationManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LocalizationManager();
			}
			return instance;
		}
	}

	public string GetString(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}

		string text = Find(language, key) ?? Find(SystemLanguage.English, key) ?? key;
		return isGibberish ? Scramble(text) : text;
	}

	/// <summary>
	/// The choice is kept for the next start, and ends the gibberish.
	/// </summary>
	public void SetLanguage(SystemLanguage language)
	{
		this.language = language;
		isGibberish = false;
		ES2.Save((int)language, Utils.GetPrefTag(LANGUAGE_PREF));
		if (Context.Me != null && Context.Me.EventManager != null)
		{
			Context.Me.EventManager.SendEvent(EventId.LanguageChanged);
		}
	}

	/// <summary>
	/// A debug language: every letter turned around, the format markers kept, to find strings
	/// that are not looked up.
	/// </summary>
	public void SetGibberish(bool on)
	{
		isGibberish = on;
		if (Context.Me != null && Context.Me.EventManager != null)
		{
			Context.Me.EventManager.SendEvent(EventId.LanguageChanged);
		}
	}

	private string Find(SystemLanguage lang, string key)
	{
		Dictionary<string, string> table;
		string text;
		return strings.TryGetValue(lang.ToString(), out table) && table.TryGetValue(key, out text) ? text : null;
	}

	private static string Scramble(string text)
	{
		char[] chars = text.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			if (char.IsLetter(chars[i]))
			{
				chars[i] = char.IsUpper(chars[i]) ? (char)('Z' - (char.ToUpper(chars[i]) - 'A') % 26) : (char)('z' - (char.ToLower(chars[i]) - 'a') % 26);
			}
		}
		return new string(chars);
	}
}
