// The host: plays the engine's and the page's part. It builds the start scene, hands page messages to
// "core" (SendMessage("core", "MSG", text)), plays the mouse and keyboard, runs frames and writes what
// the game says to the page and to its log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Player
{
	public readonly List<string> Output = new List<string>();
	readonly TextWriter echo;
	readonly bool demoScene;
	readonly List<string> pending = new List<string>();
	bool loadLevel;
	bool ready;

	public Player(bool demoScene = false, bool editor = false, string prefsFile = null, TextWriter echo = null)
	{
		this.demoScene = demoScene;
		this.echo = echo;
		EngineHost.IsEditor = editor;
		// the game is loaded from here: downloads start at the stand-in asset server until US_GAME_URL
		@params.url_assets = "stubs/assets/";
		EngineHost.PrefsFile = prefsFile;
		EngineHost.ExternalCall = (name, args) =>
		{
			string line = "page <- " + name + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], Text)) + ")";
			ready |= line == "page <- unity_receive(" + @params.UR_READY + ")";
			Write(line);
		};
		EngineHost.Log = (condition, stack, type) => Write((type == LogType.Exception ? "error: " : "log: ") + condition);
		EngineHost.LoadLevel = level => loadLevel = true;
		EngineHost.Reset();
		StartScene.Build(demoScene);
	}

	static string Text(object value)
	{
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	void Write(string line)
	{
		Output.Add(line);
		if (echo != null)
		{
			echo.WriteLine(line);
		}
	}

	/// <summary>Runs one frame, delivering the page messages that arrived since the last one.</summary>
	public void Frame()
	{
		string[] messages = pending.ToArray();
		pending.Clear();
		foreach (string message in messages)
		{
			EngineHost.SendMessage("core", "MSG", message);
		}
		EngineHost.Step();
		if (loadLevel)
		{
			loadLevel = false;
			ready = false;
			EngineHost.Reset();
			StartScene.Build(demoScene);
		}
	}

	public void Wait(float seconds)
	{
		int frames = Math.Max(1, (int)Math.Ceiling(seconds / EngineHost.FrameStep - 0.001));
		for (int i = 0; i < frames; i++)
		{
			Frame();
		}
	}

	/// <summary>One line of the script: a page message, or a host command starting with "@".</summary>
	public void Line(string line)
	{
		if (!line.StartsWith("@"))
		{
			pending.Add(line);
			return;
		}
		string[] w = line.Substring(1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "wait":
				Wait(Number(w[1]));
				break;
			case "mouse":
				EngineHost.MouseMove(Number(w[1]), Number(w[2]));
				Frame();
				break;
			case "click":
				EngineHost.MouseMove(Number(w[1]), Number(w[2]));
				int button = w.Length > 3 ? int.Parse(w[3]) : 0;
				EngineHost.MouseButton(button, true);
				Frame();
				EngineHost.MouseButton(button, false);
				Frame();
				break;
			case "wheel":
				EngineHost.Wheel(Number(w[1]));
				Frame();
				break;
			case "key":
				EngineHost.Key(Key(w[1]), true);
				Frame();
				EngineHost.Key(Key(w[1]), false);
				Frame();
				break;
			case "hold":
				EngineHost.Key(Key(w[1]), true);
				break;
			case "release":
				EngineHost.Key(Key(w[1]), false);
				break;
			case "press":
				EngineHost.Press(line.Substring(7));
				Frame();
				break;
			case "type":
				// a label with spaces is written in quotes: @type "Scene id" 12_1
				string rest = line.Substring(6);
				int q = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
				string[] t = q > 0 ? new[] { rest.Substring(1, q - 1), rest.Substring(q + 1).TrimStart() } : rest.Split(' ', 2);
				EngineHost.Type(t[0], t.Length > 1 ? t[1] : "");
				Frame();
				break;
			case "send":
				// the page's SendMessage("core", NAME, VALUE) on another method than MSG
				EngineHost.SendMessage("core", w[1], w.Length > 2 ? line.Substring(6 + w[1].Length).Trim() : null);
				Frame();
				break;
			case "screen":
				foreach (string s in EngineHost.ScreenLines)
				{
					Write("screen: " + s);
				}
				break;
			default:
				Write("error: unknown host command " + line);
				break;
		}
	}

	/// <summary>At the end of the script: runs until the page has had UR_READY, the message queue is empty and no scenario plays, at most 60 s.</summary>
	public void Finish()
	{
		for (int i = 0; i < 60 / EngineHost.FrameStep; i++)
		{
			Frame();
			if (ready && pending.Count == 0 && flash_messages.messages.length == 0 && !flash_messages.message_executed && !Playing())
			{
				break;
			}
		}
	}

	static bool Playing()
	{
		try
		{
			return funcs.IsScenariosPlaying();
		}
		catch (Exception)
		{
			return false;
		}
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}
}
