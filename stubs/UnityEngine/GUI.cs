// Stand-in for UnityEngine.GUI / GUILayout / GUILayoutOption / GUIStyle / GUIStyleState / GUISkin / GUIContent / Gizmos
// (headless): nothing is drawn; each control is recorded as one line for EngineHost.ScreenLines and reports the
// host's simulated clicks (mouse-up inside its rect, or EngineHost.Press) and typing (EngineHost.Type).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// Screen line formats (rects in screen coordinates, [x,y,w,h]; GUILayout controls have no rect):
	//   button [r] "text" | button [r] <texture name> | label [r] "text" | box [r] "text" | texture [r] <name>
	//   window [r] "title" | button "text" | label "text" | toggle [x] "text" / toggle [ ] "text"
	//   textfield "value" | textarea "value" | toolbar "a" *"b" "c" (* = selected) | slider <value>
	//   then the active GUIText / GUITexture objects: guitext <object> "text" | guitexture <object> <texture name>
	//   (a GUIText whose material colour has faded to alpha 0 is not shown)
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		internal static readonly List<string> EngineScreen = new List<string>();
		static List<string> engineDrawing = new List<string>();
		internal static string EnginePress;
		internal static readonly Dictionary<string, string> EngineTypes = new Dictionary<string, string>();
		static float engineOffX, engineOffY;
		static readonly Stack<(float, float)> engineOffsets = new Stack<(float, float)>();
		static string engineLastLabel, engineNextName, engineFocused = "";
		static bool engineClickTaken;
		static GUISkin engineSkin;

		public static GUISkin skin { get { return engineSkin ?? (engineSkin = new GUISkin()); } set { engineSkin = value; } }
		/// <summary>
		/// Stored only; unlike Unity, depth does not decide which script's controls draw on top or
		/// get a click first.
		/// </summary>
		public static int depth { get; set; }

		internal static void EngineBeginFrame()
		{
			engineDrawing = new List<string>();
			engineOffsets.Clear();
			engineOffX = engineOffY = 0;
			engineLastLabel = engineNextName = null;
			engineClickTaken = false;
		}

		internal static void EngineEndFrame()
		{
			// GUIText and GUITexture objects are drawn by the engine after the OnGUI controls
			foreach (var go in EngineLoop.Scene)
				if (go && go.EngineActive)
					foreach (var c in go.EngineComponents) {
						if (c is GUIText t && t.enabled && !(t.material && t.material.color.a <= 0)) engineDrawing.Add("guitext " + go.name + " " + EngineQuote(t.text));
						else if (c is GUITexture x && x.enabled) engineDrawing.Add("guitexture " + go.name + " " + (x.texture ? x.texture.name : "null"));
					}
			EngineScreen.Clear();
			EngineScreen.AddRange(engineDrawing);
			EnginePress = null;
			EngineTypes.Clear();
		}

		internal static void EngineReset()
		{
			EngineBeginFrame();
			EngineEndFrame();
			engineSkin = null;
			engineFocused = "";
			depth = 0;
		}

		internal static void EnginePush(Rect r)
		{
			engineOffsets.Push((engineOffX, engineOffY));
			engineOffX += r.x;
			engineOffY += r.y;
		}

		internal static void EnginePop()
		{
			if (engineOffsets.Count > 0) (engineOffX, engineOffY) = engineOffsets.Pop();
		}

		static string EngineRect(Rect r) { return new Rect(r.x + engineOffX, r.y + engineOffY, r.width, r.height).ToString(); }
		internal static string EngineQuote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }

		internal static void EngineDraw(string line, string label = null)
		{
			engineDrawing.Add(line);
			engineLastLabel = label;
			engineNextName = null;
		}

		internal static bool EnginePressed(string text)
		{
			if (EnginePress == null || text == null || EnginePress != text) return false;
			EnginePress = null;
			return true;
		}

		internal static bool EngineTyped(out string text)
		{
			text = null;
			if (engineNextName != null && EngineTypes.TryGetValue(engineNextName, out text)) {
				EngineTypes.Remove(engineNextName);
				engineFocused = engineNextName;
				return true;
			}
			if (engineLastLabel != null && EngineTypes.TryGetValue(engineLastLabel, out text)) {
				EngineTypes.Remove(engineLastLabel);
				return true;
			}
			return false;
		}

		static bool EngineClicked(Rect r, string text)
		{
			// A mouse-up inside the rect counts even if the press began elsewhere, whereas Unity
			// needs the press to start on the same button; only the first control hit in a frame
			// takes the click.
			bool hit = EnginePressed(text);
			if (!hit && !engineClickTaken && Input.EngineAnyMouseUp()) {
				float mx = Input.EngineMouseX - engineOffX, my = Input.EngineMouseY - engineOffY;
				hit = mx >= r.x && mx < r.x + r.width && my >= r.y && my < r.y + r.height;
			}
			if (hit) engineClickTaken = true;
			return hit;
		}

		public static void DrawTexture(Rect position, Texture image) { EngineDraw("texture " + EngineRect(position) + " " + (image ? image.name : "null")); }

		public static bool Button(Rect position, string text)
		{
			EngineDraw("button " + EngineRect(position) + " " + EngineQuote(text));
			return EngineClicked(position, text);
		}

		// a text-less button shows its style's picture, as an image button does
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			if (string.IsNullOrEmpty(text) && style != null && style.normal.background) return Button(position, style.normal.background, style);
			return Button(position, text);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			string name = image ? image.name : "null";
			EngineDraw("button " + EngineRect(position) + " " + name);
			return EngineClicked(position, name);
		}

		public static void Label(Rect position, string text) { EngineDraw("label " + EngineRect(position) + " " + EngineQuote(text), text); }
		public static void Label(Rect position, GUIContent content) { Label(position, content != null ? content.text : ""); }
		public static void Box(Rect position, string text) { EngineDraw("box " + EngineRect(position) + " " + EngineQuote(text)); }
		public static void Box(Rect position, string text, GUIStyle style) { Box(position, text); }

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			EngineDraw("window " + EngineRect(clientRect) + " " + EngineQuote(text));
			EnginePush(clientRect);
			try { func?.Invoke(id); } finally { EnginePop(); }
			return clientRect;
		}

		/// <summary>
		/// Windows cannot be dragged here: DragWindow does nothing and Window returns the rect it
		/// was given.
		/// </summary>
		public static void DragWindow() { }
		public static void ScrollTo(Rect position) { }
		public static void SetNextControlName(string name) { engineNextName = name; }
		/// <summary>
		/// Focus moves only through FocusControl or typing into a named control; unlike Unity,
		/// clicking a field does not focus it.
		/// </summary>
		public static string GetNameOfFocusedControl() { return engineFocused; }
		public static void FocusControl(string name) { engineFocused = name ?? ""; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUILayout
	{
		static readonly GUILayoutOption engineOption = new GUILayoutOption();

		/// <summary>
		/// Layout groups do nothing and layout controls get no rect, so unlike Unity, GUILayout
		/// buttons, toggles and toolbars react only to EngineHost.Press, never to the mouse.
		/// </summary>
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { GUI.EnginePush(screenRect); }
		public static void EndArea() { GUI.EnginePop(); }
		/// <summary>
		/// The position comes back unchanged, so the view never scrolls, unlike Unity, which
		/// returns the user's new scroll offset.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float width) { return engineOption; }
		public static GUILayoutOption MaxWidth(float maxWidth) { return engineOption; }
		public static GUILayoutOption ExpandWidth(bool expand) { return engineOption; }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.EngineDraw("button " + GUI.EngineQuote(text));
			return GUI.EnginePressed(text);
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(text, options); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.EngineDraw("label " + GUI.EngineQuote(text), text); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			if (GUI.EnginePressed(text)) value = !value;
			GUI.EngineDraw("toggle " + (value ? "[x] " : "[ ] ") + GUI.EngineQuote(text));
			return value;
		}

		public static string TextField(string text, params GUILayoutOption[] options) { return EngineField("textfield ", text); }
		/// <summary>
		/// maxLength is ignored: typed text longer than it is kept whole, whereas Unity stops input
		/// at that length.
		/// </summary>
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return EngineField("textfield ", text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return EngineField("textarea ", text); }

		static string EngineField(string kind, string text)
		{
			if (GUI.EngineTyped(out var typed)) text = typed;
			GUI.EngineDraw(kind + GUI.EngineQuote(text));
			return text;
		}

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++) if (GUI.EnginePressed(texts[i])) { selected = i; break; }
			var line = "toolbar";
			for (int i = 0; i < texts.Length; i++) line += (i == selected ? " *" : " ") + GUI.EngineQuote(texts[i]);
			GUI.EngineDraw(line);
			return selected;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			// typed like a text field (EngineHost.Type), kept within the slider's range
			if (GUI.EngineTyped(out var typed)) value = System.Math.Max(leftValue, System.Math.Min(rightValue, float.Parse(typed, CultureInfo.InvariantCulture)));
			GUI.EngineDraw("slider " + value.ToString(CultureInfo.InvariantCulture));
			return value;
		}
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			normal.background = other.normal.background;
			active.background = other.active.background;
		}

		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> engineStyles = new Dictionary<string, GUIStyle>();

		public GUIStyle label { get; set; } = new GUIStyle();
		public Font font { get; set; }

		public GUIStyle GetStyle(string styleName)
		{
			// a style the skin has no art for gets blank pictures named after it ("name", "name active")
			if (!engineStyles.TryGetValue(styleName ?? "", out var s)) {
				engineStyles[styleName ?? ""] = s = new GUIStyle();
				s.normal.background = new Texture2D(16, 16) { name = styleName };
				s.active.background = new Texture2D(16, 16) { name = styleName + " active" };
			}
			return s;
		}
	}

	public class GUIContent
	{
		public GUIContent() { }

		public string text { get; set; } = "";
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
