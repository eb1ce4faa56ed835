/*
 * Plays the game without a window, driven by text commands. Main reads the options (data folder,
 * platform, editor flag, command file), loads the scene, runs one frame, then runs commands one
 * line at a time. It stops at end of input, at a quit command, or once the game asks to quit. Each
 * command becomes host input or a widget press, followed by frames so the game sees each change on
 * its own frame. Time only moves forward through RunFrames, in fixed steps.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// Runs the game headless: one typed command a line from standard input or a file.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The fixed frame length; "wait" turns seconds into a count of these frames.
		/// </summary>
		public const float FrameStep = 1f / 30f;
		/// <summary>
		/// The number of in-between mouse positions a drag passes through, one frame each.
		/// </summary>
		const int DragSteps = 5;

		public static int Main(string[] args)
		{
			string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VillageBuilder");
			TextReader input = Console.In;
			// An option that takes a value uses up the next argument through ++i. Such an option
			// given last, without its value, falls to the else branch and is opened as a file. Any
			// other argument is the command file; of several, the last is read.
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					dataPath = args[++i];
				}
				else if (args[i] == "--platform" && i + 1 < args.Length)
				{
					// Case-insensitive, so "android" matches; an unknown name makes Enum.Parse
					// throw.
					HostLoop.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i], true);
				}
				else if (args[i] == "--editor")
				{
					HostLoop.IsEditor = true;
				}
				else
				{
					input = new StreamReader(args[i]);
				}
			}

			Scene.Load(dataPath);
			// One frame runs before the first command is read.
			RunFrames(1);
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (!Run(line))
				{
					break;
				}
			}
			return 0;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				HostLoop.RunFrame(FrameStep);
			}
		}

		/// <summary>Runs one command; false on quit, or once the game has quit.</summary>
		public static bool Run(string line)
		{
			// Splits into at most two parts, the command word and the rest; the rest is trimmed
			// below, so a widget name may contain spaces. A blank line does nothing.
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "quit":
					return false;
				case "wait":
					// Rounds the seconds up to whole frames, with at least one; "wait 0" still
					// runs one frame.
					RunFrames(Math.Max(1, (int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) / FrameStep)));
					break;
				case "show":
					Console.Write(ScreenText.Show());
					break;
				case "click":
					Press<Button>(arg, b => b.interactable, b => b.onClick.Invoke());
					break;
				case "toggle":
					Press<Toggle>(arg, t => t.interactable, t => t.isOn = !t.isOn);
					break;
				case "key":
					// The key is held for one frame and released on the next, so down and up land
					// on separate frames.
					var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
					Input.HostKey(key, true);
					RunFrames(1);
					Input.HostKey(key, false);
					RunFrames(1);
					break;
				case "tap":
				case "drag":
					// Takes x z, or x1 z1 x2 z2, on the y = 0 plane and projects them through the
					// main camera. Fewer than two numbers throws; any count other than four taps
					// at the first point.
					float[] xz = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
					Vector3 from = Camera.main.WorldToScreenPoint(new Vector3(xz[0], 0, xz[1]));
					Vector3 to = xz.Length == 4 ? Camera.main.WorldToScreenPoint(new Vector3(xz[2], 0, xz[3])) : from;
					Input.HostMousePosition(from);
					Input.HostMouse(0, true);
					RunFrames(1);
					// The pointer reaches the target in equal fifths. For a drag from screen x 0
					// to 100 it visits 20, 40, 60, 80 and 100. A tap skips the loop because from
					// equals to.
					for (int step = 1; from != to && step <= DragSteps; step++)
					{
						Input.HostMousePosition(from + (to - from) * ((float)step / DragSteps));
						RunFrames(1);
					}
					Input.HostMouse(0, false);
					RunFrames(1);
					break;
				case "scroll":
					Input.HostScroll(float.Parse(arg, CultureInfo.InvariantCulture));
					RunFrames(1);
					break;
				default:
					Console.Error.WriteLine("unknown command: " + words[0]);
					break;
			}
			// A command other than quit can still end the loop once the game has requested to
			// quit.
			return !HostLoop.QuitRequested;
		}

		/// <summary>
		/// A widget that is missing or not usable is reported, and no frame runs.
		/// </summary>
		static void Press<T>(string name, Func<T, bool> usable, Action<T> press) where T : Component
		{
			T widget = ScreenText.FindActive<T>(name);
			if (widget == null || !usable(widget))
			{
				Console.Error.WriteLine("no active " + typeof(T).Name + " " + name);
				return;
			}
			press(widget);
			RunFrames(1);
		}
	}
}
