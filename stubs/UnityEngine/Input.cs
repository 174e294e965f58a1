// Stand-in for Unity's Input and KeyCode (UnityEngine): keyboard state per frame, keys pressed or held by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressedNow = new HashSet<KeyCode>();
		static HashSet<KeyCode> current = new HashSet<KeyCode>();
		static HashSet<KeyCode> previous = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool GetKey (KeyCode key) { return current.Contains(key); }
		public static bool GetKeyDown (KeyCode key) { return down.Contains(key); }
		public static void Press (KeyCode key) { pressed.Add(key); }

		public static void SetKey (KeyCode key, bool down)
		{
			if (down)
				held.Add(key);
			else
				held.Remove(key);
		}

		internal static void BeginFrame ()
		{
			pressedNow = pressed;
			pressed = new HashSet<KeyCode>();
			current = new HashSet<KeyCode>(held);
			current.UnionWith(pressedNow);
			down = new HashSet<KeyCode>(current);
			down.ExceptWith(previous);
			down.UnionWith(pressedNow);
		}

		internal static void EndFrame ()
		{
			previous = current;
			current = new HashSet<KeyCode>(held);
			down.Clear();
		}

		internal static void Clear ()
		{
			held.Clear();
			pressed.Clear();
			pressedNow.Clear();
			current.Clear();
			previous.Clear();
			down.Clear();
		}
	}
}
