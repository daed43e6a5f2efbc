// Stand-in for UnityEngine.Input and KeyCode (headless): reads the mouse, keys and wheel the host simulates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
	}

	public static class Input
	{
		internal static float EngineMouseX, EngineMouseY, EngineWheel, EnginePendingWheel;
		internal static readonly HashSet<int> EngineHeld = new HashSet<int>(), EngineDown = new HashSet<int>(), EngineUp = new HashSet<int>();
		internal static readonly List<(int code, bool down)> EnginePending = new List<(int, bool)>();
		const int Mouse = 100000;

		// mouse buttons are kept beside the keys as Mouse + button
		internal static void EngineQueue(int code, bool down, bool mouse) { EnginePending.Add((mouse ? Mouse + code : code, down)); }

		internal static void EngineBeginFrame()
		{
			EngineDown.Clear();
			EngineUp.Clear();
			foreach (var (code, down) in EnginePending) {
				if (down) { if (EngineHeld.Add(code)) EngineDown.Add(code); }
				else if (EngineHeld.Remove(code)) EngineUp.Add(code);
			}
			EnginePending.Clear();
			EngineWheel = EnginePendingWheel;
			EnginePendingWheel = 0;
		}

		internal static void EngineReset()
		{
			EngineHeld.Clear(); EngineDown.Clear(); EngineUp.Clear(); EnginePending.Clear();
			EngineWheel = EnginePendingWheel = EngineMouseX = EngineMouseY = 0;
		}

		internal static bool EngineAnyMouseUp() { foreach (var c in EngineUp) if (c >= Mouse) return true; return false; }

		public static Vector3 mousePosition { get { return new Vector3(EngineMouseX, Screen.height - EngineMouseY, 0); } }
		/// <summary>
		/// Mouse buttons are left out, unlike Unity, where a held mouse button also makes anyKey
		/// true.
		/// </summary>
		public static bool anyKey { get { foreach (var c in EngineHeld) if (c < Mouse) return true; return false; } }
		public static bool GetKey(KeyCode key) { return EngineHeld.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return EngineDown.Contains((int)key); }
		public static bool GetKeyDown(string name) { return EngineDown.Contains((int)EngineKey(name)); }
		public static bool GetKeyUp(string name) { return EngineUp.Contains((int)EngineKey(name)); }
		public static bool GetMouseButton(int button) { return EngineHeld.Contains(Mouse + button); }
		public static bool GetMouseButtonDown(int button) { return EngineDown.Contains(Mouse + button); }
		public static bool GetMouseButtonUp(int button) { return EngineUp.Contains(Mouse + button); }
		/// <summary>
		/// Every other axis name gives 0, where Unity reads the configured axis or throws for an
		/// undefined one.
		/// </summary>
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? EngineWheel : 0f; }

		// Unity key names: "a", "0", "f1", "space", "return", "left ctrl", "right shift", ...
		static KeyCode EngineKey(string name)
		{
			name = (name ?? "").ToLowerInvariant();
			if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z') return KeyCode.A + (name[0] - 'a');
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return KeyCode.Alpha0 + (name[0] - '0');
			if (name.Length > 1 && name[0] == 'f' && int.TryParse(name.Substring(1), out int f) && f >= 1 && f <= 12) return KeyCode.F1 + (f - 1);
			switch (name) {
				case "space": return KeyCode.Space;
				case "return": return KeyCode.Return;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
			}
			// Other names, such as "escape" or "tab", give None, so the string overloads return
			// false; Unity throws for an unknown name instead.
			return KeyCode.None;
		}
	}
}
