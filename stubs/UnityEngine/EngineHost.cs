// Part of the headless stand-in for the Unity engine (not Unity API): what the host program uses to run frames,
// feed input and page messages, and receive the game's outputs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>
		/// Unlike Unity, where deltaTime follows each frame's real duration, every Step advances
		/// real time by this fixed amount and game time by it times the time scale, so 1/30 gives
		/// 30 frames per simulated second.
		/// </summary>
		public static float FrameStep = 1f / 30f;
		public static bool IsEditor;
		public static string AbsoluteURL = "";
		public static string PrefsFile;
		public static string ResourcesRoot;
		public static Action<string, object[]> ExternalCall;
		public static Action<int> LoadLevel;
		public static Action<string, string, LogType> Log;

		public static void Step() { EngineLoop.Step(); }

		public static void Reset() { EngineLoop.Reset(); }

		public static void SendMessage(string objectName, string methodName, object value)
		{
			var go = GameObject.Find(objectName);
			if (!go) {
				EngineLoop.Log("SendMessage: no object named '" + objectName + "' for " + methodName, "", LogType.Warning);
				return;
			}
			foreach (var c in go.EngineComponents.ToArray()) {
				if (!c) continue;
				MethodInfo m = null;
				for (var t = c.GetType(); m == null && t != null; t = t.BaseType)
					foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						// as the engine does, a method with no parameters is called too, and the value is dropped
						if (mi.Name == methodName && (mi.GetParameters().Length == 0 || mi.GetParameters().Length == 1 && (value == null || mi.GetParameters()[0].ParameterType.IsInstanceOfType(value)))) { m = mi; break; }
				if (m == null) continue;
				try {
					if (m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
				} catch (Exception e) { EngineLoop.LogException(e); }
			}
		}

		public static void MouseMove(float x, float y) { Input.EngineMouseX = x; Input.EngineMouseY = y; }
		public static void MouseButton(int button, bool down) { Input.EngineQueue(button, down, true); }
		public static void Key(KeyCode key, bool down) { Input.EngineQueue((int)key, down, false); }
		public static void Wheel(float delta) { Input.EnginePendingWheel += delta; }
		public static void Press(string text) { GUI.EnginePress = text; }
		public static void Type(string label, string text) { GUI.EngineTypes[label] = text; }

		public static IList<string> ScreenLines { get { return GUI.EngineScreen.AsReadOnly(); } }

		public static GameObject[] SceneObjects() { return EngineLoop.Scene.FindAll(g => g).ToArray(); }
	}
}
