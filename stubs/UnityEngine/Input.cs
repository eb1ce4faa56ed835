// Stand-in for Unity's Input: the host presses keys and the mouse; a press is seen as "down" for the one
// frame it starts in and "up" for the frame after it ends.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		LeftShift = 304,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3];
		static readonly bool[] mouseDown = new bool[3];
		static readonly bool[] mouseUp = new bool[3];
		static float scroll;

		static Input()
		{
			HostLoop.FrameEnded += () =>
			{
				down.Clear();
				for (int i = 0; i < 3; i++)
				{
					mouseDown[i] = mouseUp[i] = false;
				}
				scroll = 0;
			};
		}

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => 0;

		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetMouseButton(int button) => mouseHeld[button];
		public static bool GetMouseButtonDown(int button) => mouseDown[button];
		public static bool GetMouseButtonUp(int button) => mouseUp[button];

		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0f;

		// The host's side.
		public static void HostKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key))
			{
				down.Add(key);
			}
			else if (!pressed)
			{
				held.Remove(key);
			}
		}

		public static void HostMouse(int button, bool pressed)
		{
			if (pressed && !mouseHeld[button])
			{
				mouseDown[button] = true;
			}
			else if (!pressed && mouseHeld[button])
			{
				mouseUp[button] = true;
			}
			mouseHeld[button] = pressed;
		}

		public static void HostMousePosition(Vector3 position) => mousePosition = position;

		public static void HostScroll(float amount) => scroll = amount;
	}
}
