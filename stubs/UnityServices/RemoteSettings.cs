// Stand-in for Unity Remote Settings: reads an optional RemoteSettings.json in the data folder and raises
// Updated once, on the first frame after start; a missing key gives the caller's default.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();

		static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
		static bool updated;

		public static event UpdatedEventHandler Updated;

		static RemoteSettings()
		{
			HostLoop.FrameEnded += () =>
			{
				if (!updated)
				{
					updated = true;
					string file = Path.Combine(Application.persistentDataPath, "RemoteSettings.json");
					values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
						: new Dictionary<string, JsonElement>();
					Updated?.Invoke();
				}
			};
		}

		/// <summary>The host starts a new session: the next frame fetches again.</summary>
		public static void Restart()
		{
			updated = false;
			Updated = null;
		}

		public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) ? v.GetInt32() : defaultValue;
		public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var v) ? v.GetSingle() : defaultValue;
		public static bool GetBool(string key, bool defaultValue) => values.TryGetValue(key, out var v) ? v.GetBoolean() : defaultValue;
		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) ? v.GetString() : defaultValue;
	}
}
