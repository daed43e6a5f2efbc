/*
 * Runs a debug console window that the middle mouse button toggles and Escape closes. Update reads
 * input, counts frames and, on Enter, passes each semicolon-separated command to flash.messages.
 * OnGUI draws the FPS label and the window, and WndShow lays out the window's contents around the
 * shared params.log text. Unity log messages land in the static output and stack strings through
 * HandleLog, while SendLog and SaveLog export params.log.
 */
using System;
using System.IO;

[System.Serializable]
public class gui_console : UnityEngine.MonoBehaviour
{
	private bool display;

	private bool display_fps;

	private UnityEngine.Rect Wnd;

	private UnityEngine.Vector2 WndScroll;

	private bool WndScrollAuto;

	private string console_command;

	private bool console_command_focus;

	private float fps;

	private float oldtime;

	private float frames;

	private bool show_log;

	private bool show_console_command;

	public static string output = string.Empty;

	public static string stack = string.Empty;

	public gui_console()
	{
		display = false;
		display_fps = false;
		WndScroll = UnityEngine.Vector2.zero;
		WndScrollAuto = true;
		console_command = string.Empty;
		console_command_focus = false;
		show_log = true;
		// The command line under the log; Update runs its commands only with a control panel.
		show_console_command = true;
	}

	public void Start()
	{
		// A 1024x768 screen gives a window at (5, 5) sized 1014x718.
		Wnd = new UnityEngine.Rect(5f, 5f, checked((float)(UnityEngine.Screen.width - 10)), checked((float)(UnityEngine.Screen.height - 50)));
		console_command = UnityEngine.PlayerPrefs.GetString("console_command", string.Empty);
	}

	public void Update()
	{
		// Registering every frame keeps HandleLog as the receiver even if another callback has
		// replaced it.
		UnityEngine.Application.RegisterLogCallback(HandleLog);
		if (UnityEngine.Input.GetMouseButtonDown(2))
		{
			display = !display;
			@params.CONSOLE_VISIBLE = display;
			funcs.PrintNeedLog(display);
			if (display)
			{
				console_command_focus = false;
			}
		}
		// Runs only while the field named command has focus, gui.controlpanel converts to true and
		// the field is shown.
		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Return) && UnityEngine.GUI.GetNameOfFocusedControl() == "command" && Boo.Lang.Runtime.RuntimeServices.ToBool(gui.controlpanel) && show_console_command)
		{
			// For a;; b the empty entry is dropped, and trimming gives a and b.
			string[] commands = console_command.Split(new string[1]
			{
				";"
			}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < commands.Length; i = checked(i + 1))
			{
				UnityScript.Lang.UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[] { commands[i].Trim() }, typeof(UnityEngine.MonoBehaviour));
			}
			// Saved so that Start restores the line in the next session.
			UnityEngine.PlayerPrefs.SetString("console_command", console_command);
		}
		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			display = false;
			@params.CONSOLE_VISIBLE = display;
			funcs.PrintNeedLog(display);
		}
		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F))
		{
			@params.DISPLAY_FPS = !@params.DISPLAY_FPS;
		}
		if (@params.DISPLAY_FPS)
		{
			frames += 1f;
			// Frames are counted until a second has passed, so fps holds the count of the last
			// full second, such as 60.
			if (UnityEngine.Time.time > oldtime + 1f)
			{
				fps = frames;
				frames = 0f;
				oldtime = UnityEngine.Time.time;
			}
		}
	}

	public void OnGUI()
	{
		if (@params.DISPLAY_FPS)
		{
			UnityEngine.GUI.Label(new UnityEngine.Rect(5f, 5f, 100f, 20f), UnityEngine.Mathf.Ceil(fps).ToString());
		}
		if (display)
		{
			Wnd = UnityEngine.GUI.Window(5, Wnd, WndShow, "JUGGERNAUT GAME CONSOLE");
		}
	}

	public void WndShow(int windowID)
	{
		UnityEngine.GUILayout.BeginHorizontal();
		if (UnityEngine.GUILayout.Button("Clear Console", UnityEngine.GUILayout.Width(100f)))
		{
			@params.log = string.Empty;
		}
		UnityEngine.GUILayout.Label(@params.VERSION);
		if (UnityEngine.GUILayout.Button((!funcs.pause_logging) ? "Stop log" : "Restore log", UnityEngine.GUILayout.Width(100f)))
		{
			funcs.pause_logging = !funcs.pause_logging;
		}
		UnityEngine.GUILayout.FlexibleSpace();
		@params.DISPLAY_FPS = UnityEngine.GUILayout.Toggle(@params.DISPLAY_FPS, "Display FPS");
		WndScrollAuto = UnityEngine.GUILayout.Toggle(WndScrollAuto, "Auto Scroll");
		UnityEngine.GUILayout.EndHorizontal();
		if (show_log)
		{
			WndScroll = UnityEngine.GUILayout.BeginScrollView(WndScroll);
			UnityEngine.GUILayout.TextArea(@params.log);
			if (WndScrollAuto)
			{
				// Scrolling to a point far below the text keeps the view pinned to the bottom.
				UnityEngine.GUI.ScrollTo(new UnityEngine.Rect(0f, 50000f, 0f, 0f));
			}
			UnityEngine.GUILayout.EndScrollView();
		}
		if (show_console_command)
		{
			UnityEngine.GUI.SetNextControlName("command");
			console_command = UnityEngine.GUILayout.TextField(console_command, 5000);
			// Focus is taken once per opening, since Update clears the flag whenever the console
			// is shown.
			if (!console_command_focus)
			{
				UnityEngine.GUI.FocusControl("command");
				console_command_focus = true;
			}
		}
	}

	public void OnEnable()
	{
		UnityEngine.Application.RegisterLogCallback(HandleLog);
	}

	public void OnDisable()
	{
		UnityEngine.Application.RegisterLogCallback(null);
	}

	public void HandleLog(string logString, string stackTrace, UnityEngine.LogType type)
	{
		// Each entry becomes its type, a colon and the message on its own line, while stack traces
		// are joined with no separator.
		output = output + (type + ": " + logString + "\n");
		stack = stack + stackTrace;
	}

	public void SendLog()
	{
		string log = @params.log;
		// Newlines become <br> before the text is sent as the UR_LOG code, a colon and the log.
		log = log.Replace("\n", "<br>");
		flash.Send(@params.UR_LOG + ":" + log);
	}

	public void SaveLog()
	{
		StreamWriter streamWriter = new StreamWriter("c:/jugger_log.txt");
		streamWriter.Write(@params.log);
		streamWriter.Close();
	}
}
