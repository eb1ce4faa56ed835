// Stand-in for Unity's runtime services: the frame loop the host drives, Time, Debug, Application, Screen,
// and the plain asset types (audio, art, text).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>The host's side of Unity: it runs frames and holds the scene's root objects.</summary>
	public static class HostLoop
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static bool loadingAsset;

		/// <summary>Run after each frame's LateUpdate and destruction; input resets here.</summary>
		internal static event Action FrameEnded;

		/// <summary>Run after Update with the frame's game time (plug-ins that animate: tweens).</summary>
		internal static event Action<float> Ticked;

		public static string PersistentDataPath { get; set; } = System.IO.Path.GetTempPath();
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool IsEditor { get; set; }

		/// <summary>Set by Application.Quit: the host closes once the frame ends.</summary>
		public static bool QuitRequested { get; internal set; }

		public static IEnumerable<GameObject> Roots => roots.ToArray();

		/// <summary>One frame: Start for new behaviours, Update, LateUpdate, then deferred destruction.</summary>
		public static void RunFrame(float dt)
		{
			Time.Advance(dt);
			foreach (var b in ActiveBehaviours())
			{
				if (!b.started && IsLive(b))
				{
					b.started = true;
					b.SendMessage("Start");
				}
			}
			foreach (var b in ActiveBehaviours())
			{
				if (b.started && IsLive(b))
				{
					b.SendMessage("Update");
				}
			}
			Ticked?.Invoke(Time.deltaTime);
			foreach (var b in ActiveBehaviours())
			{
				if (b.started && IsLive(b))
				{
					b.SendMessage("LateUpdate");
				}
			}
			foreach (var o in pendingDestroy.ToArray())
			{
				o.DestroyNow();
			}
			pendingDestroy.Clear();
			FrameEnded?.Invoke();
		}

		static bool IsLive(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

		static List<MonoBehaviour> ActiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var root in roots.ToArray())
			{
				if (root.activeSelf)
				{
					list.AddRange(root.AllComponents().OfType<MonoBehaviour>().Where(b => b.awoken && IsLive(b)));
				}
			}
			return list;
		}

		/// <summary>Unloads the scene: every object is destroyed and time starts again.</summary>
		public static void Reset()
		{
			foreach (var root in roots.ToArray())
			{
				root.DestroyNow();
			}
			roots.Clear();
			pendingDestroy.Clear();
			QuitRequested = false;
			Time.Reset();
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = time = unscaledTime = 0f;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;

		public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
		public static void LogWarningFormat(string format, params object[] args) => Console.WriteLine(format, args);
		public static void LogErrorFormat(string format, params object[] args) => Console.WriteLine(format, args);
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public enum ApplicationInstallMode
	{
		Store = 1,
		Adhoc = 3,
	}

	public static class Application
	{
		/// <summary>A free build's identifier: the free-version checks stay in force.</summary>
		public static string identifier => "com.example.villagebuilder.free";
		public static bool isEditor => HostLoop.IsEditor;
		public static string persistentDataPath => HostLoop.PersistentDataPath;
		public static RuntimePlatform platform => HostLoop.Platform;
		public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		public static void Quit() => HostLoop.QuitRequested = true;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;

		public static Resolution currentResolution => new Resolution { width = width, height = height };
		public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 } };

		public static void SetResolution(int w, int h, bool fullscreen)
		{
			width = w;
			height = h;
		}
	}

	public enum SystemLanguage
	{
		Arabic = 1,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		English = 10,
		French = 14,
		German = 15,
		Indonesian = 20,
		Italian = 21,
		Korean = 23,
		Polish = 27,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Thai = 36,
		Turkish = 37,
		Vietnamese = 39,
	}

	public class AudioClip : Object
	{
	}

	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public partial class Material : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>Records what it plays; nothing is heard.</summary>
	public class AudioSource : Behaviour
	{
		readonly List<AudioClip> played = new List<AudioClip>();

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		/// <summary>Every clip started on this source, in order.</summary>
		public IReadOnlyList<AudioClip> Played => played;

		public void Play()
		{
			if (clip != null)
			{
				PlayOneShot(clip);
			}
		}

		/// <summary>Logs the clip: the headless player has no speaker.</summary>
		public void PlayOneShot(AudioClip clipToPlay)
		{
			played.Add(clipToPlay);
			Console.WriteLine("Audio: play " + clipToPlay.name);
		}
	}
}

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}

		internal readonly float seconds;
	}
}
