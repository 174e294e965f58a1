// Stand-in for Unity's Input and KeyCode (UnityEngine): keyboard state per frame, keys pressed by the host for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13, Space = 32, A = 97, D = 100, L = 108, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public static class Input
	{
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> current = new HashSet<KeyCode>();

		public static bool GetKey (KeyCode key) { return current.Contains(key); }
		public static bool GetKeyDown (KeyCode key) { return current.Contains(key); }
		public static void Press (KeyCode key) { pressed.Add(key); }

		internal static void BeginFrame ()
		{
			current = pressed;
			pressed = new HashSet<KeyCode>();
		}

		internal static void EndFrame ()
		{
			current = new HashSet<KeyCode>();
		}

		internal static void Clear ()
		{
			pressed.Clear();
			current.Clear();
		}
	}
}
