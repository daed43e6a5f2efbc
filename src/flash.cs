using System;
using UnityEngine;

/// <summary>
/// The page channel on "core": the command, message and icon components beside it, and the text
/// sent back to the page.
/// </summary>
[Serializable]
public class flash : MonoBehaviour {
	public static flash_commands commands;
	public static flash_messages messages;
	public static flash_icons icons;

	public void Awake() {
		Link();
	}

	private void Link() {
		commands = (flash_commands)GetComponent(typeof(flash_commands));
		messages = (flash_messages)GetComponent(typeof(flash_messages));
		icons = (flash_icons)GetComponent(typeof(flash_icons));
	}

	public static void Send(string text) {
		Application.ExternalCall("unity_receive", text);
	}

	/// <summary>
	/// Loading step "1".."7", "" to clear, or an error text.
	/// </summary>
	public static void Progress(string text) {
		Send(@params.UR_PROGRESS + ":" + text);
	}

	/// <summary>
	/// Hands over to flash_quit on a new "core", as funcs.DoQuitGame does, but leaves
	/// dont_call_finish_battle false so the end of a battle is reported.
	/// </summary>
	public void QuitGame() {
		funcs.SendFlashLog("QuitGame");
		new GameObject("core").AddComponent("flash_quit");
	}
}
