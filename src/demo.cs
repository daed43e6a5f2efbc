/*
 * Runs a scripted demo fight. OnGUI first shows a character-select dialog. Its confirm button
 * swaps to a load screen and starts StartDemo, which sends a load message through flash.messages
 * and waits for show_loadscreen to go false. DemoScenario then plays fixed rounds of player and
 * opponent actions, sending colon-joined string messages, and ends with a fatality and an end
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using Boo.Lang;

using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class demo : UnityEngine.MonoBehaviour {
	public string url_assets;
	public string game_url;
	public string stat_url;
	public string stat_button_url;
	/// <summary>
	/// Public and static: StartDemo polls it each frame, and DemoScenario clears it at the end.
	/// </summary>
	public static bool show_loadscreen = false;
	public static string loadscreen_text = System.String.Empty;
	public string SEPORATOR;
	public string arenaId;
	public string maleConfig;
	public string femaleConfig;
	public string opponentConfig;
	public string SEPORATORR;
	public Texture loadscreen;
	public Texture step2wnd;
	public GUISkin step2skin;
	public Texture[] step2characters;
	/// <summary>
	/// 0 selects maleConfig; any other value selects femaleConfig, which is empty by default.
	/// </summary>
	private int gender;
	public Texture step4wnd;
	public GUISkin step4skin;
	/// <summary>
	/// Starts true, so the select dialog is the first thing drawn.
	/// </summary>
	private bool show_dialog;
	private bool show_endscreen;
	
	public demo() {
		url_assets = "file:///j:/release/";
		game_url = "http://game.example";
		stat_url = System.String.Empty;
		stat_button_url = System.String.Empty;
		arenaId = "1";
		maleConfig = "1:armor(7#77777);head(0,0,8,152)";
		femaleConfig = System.String.Empty;
		opponentConfig = "15";
		show_dialog = true;
		show_endscreen = false;
	}
	
	public void Start() {
		@params.url_assets = url_assets;
		// Sends a stat request at startup; stat_url is empty unless set in the inspector.
		this.StartCoroutine_Auto(WWWStat(stat_url));
	}
	
	public void Update() {
		// Hides gui.console on every frame that gui.controlpanel is falsy.
		if (!RuntimeServices.ToBool(gui.controlpanel)) {
			RuntimeServices.SetProperty(gui.console, "display", false);
		}
	}
	
	public void OnGUI() {
		if (show_dialog) {
			GUI.skin = step2skin;
			GUI.DrawTexture(new Rect(Screen.width / 2 - step2wnd.width / 2, Screen.height / 2 - step2wnd.height / 2, step2wnd.width, step2wnd.height), step2wnd);
			Texture selectDialogMain;
			Texture selectDialogRight;
			// Gender 0 shows entries 0 and 3, otherwise 1 and 2, so step2characters needs at least
			// four textures.
			if (gender == 0) {
				selectDialogMain = step2characters[0];
				selectDialogRight = step2characters[3];
			} else {
				selectDialogMain = step2characters[1];
				selectDialogRight = step2characters[2];
			}
			// Label style makes the portraits clickable images with no button frame. The rects are
			// absolute and do not follow the centered window.
			if (GUI.Button(new Rect(160, 145, 117, 116), selectDialogMain, new GUIStyle(GUI.skin.label))) {
				gender = 0;
			}
			if (GUI.Button(new Rect(347, 145, 117, 116), selectDialogRight, new GUIStyle(GUI.skin.label))) {
				gender = 1;
			}
			// Confirm hides the dialog before the load screen shows, so the two never overlap.
			if (GUI.Button(new Rect(224, 287, 176, 32), "   ")) {
				show_dialog = false;
				show_loadscreen = true;
				this.StartCoroutine_Auto(StartDemo());
			}
		}
		if (show_loadscreen) {
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), loadscreen);
			GUI.Label(new Rect(10, 10, 200, 100), loadscreen_text);
		}
		if (show_endscreen) {
			GUI.skin = step4skin;
			GUI.DrawTexture(new Rect(Screen.width / 2 - step4wnd.width / 2, Screen.height / 2 - step4wnd.height / 2, step4wnd.width, step4wnd.height), step4wnd);
			// Reloads scene 0, restarting the demo from the select dialog.
			if (GUI.Button(new Rect(256, 200, 111, 18), System.String.Empty, GUI.skin.GetStyle("button_small"))) {
				Application.LoadLevel(0);
			}
			// Sends the stat request and asks the hosting page to run its "opengame" function.
			if (GUI.Button(new Rect(193, 240, 238, 36), System.String.Empty)) {
				this.StartCoroutine_Auto(WWWStat(stat_button_url));
				Application.ExternalCall("opengame", new object[]{});
			}
		}
	}
	
	public IEnumerator StartDemo() {
		string config;
		if (gender == 0) {
			config = maleConfig;
		} else {
			config = femaleConfig;
		}
		// With the defaults the message is US_LOAD_DEMO +
		// ":1:1:armor(7#77777);head(0,0,8,152):15".
		yield return UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.US_LOAD_DEMO, ":"), arenaId), ":"), config), ":"), opponentConfig)}, typeof(MonoBehaviour));
		// Polls once per frame; the scenario starts only after the load screen is cleared.
		while (demo.show_loadscreen) {
			yield return null;
		}
		this.StartCoroutine_Auto(DemoScenario());
	}
	
	public IEnumerator DemoScenario() {
		UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{RuntimeServices.op_Addition(@params.US_ACTION, ":1")}, typeof(MonoBehaviour));
		// Six rounds follow, each a wait for input, a player action, then an opponent action, with
		// one more wait before the finale.
		yield return this.StartCoroutine_Auto(WaitAction());
		yield return this.StartCoroutine_Auto(PlayerAction("2", "-8"));
		yield return this.StartCoroutine_Auto(OpponentAction("attack", "17", "0", "1"));
		yield return this.StartCoroutine_Auto(WaitAction());
		yield return this.StartCoroutine_Auto(PlayerAction("6", "-17"));
		yield return this.StartCoroutine_Auto(OpponentAction("attack_left", "2", "-4", "1"));
		yield return this.StartCoroutine_Auto(WaitAction());
		yield return this.StartCoroutine_Auto(PlayerAction("1", "0"));
		// Player HP strings such as "0,25" use a comma decimal and are forwarded as text without
		// parsing.
		yield return this.StartCoroutine_Auto(OpponentAction("magic_direct", "6", "-12", "0,25"));
		yield return this.StartCoroutine_Auto(WaitAction());
		yield return this.StartCoroutine_Auto(PlayerAction("17", "0"));
		yield return this.StartCoroutine_Auto(OpponentAction("attack_right", "1", "0", "0,2"));
		yield return this.StartCoroutine_Auto(WaitAction());
		yield return this.StartCoroutine_Auto(PlayerAction("2", "-9"));
		yield return this.StartCoroutine_Auto(OpponentAction("attack", "2", "-6", "0,1"));
		yield return this.StartCoroutine_Auto(WaitAction());
		yield return this.StartCoroutine_Auto(PlayerAction("1", "0"));
		yield return this.StartCoroutine_Auto(OpponentAction("magic_aoe", "17", "0", "0,1"));
		yield return this.StartCoroutine_Auto(WaitAction());
		// After the fatality message, a 5-second wait lets it play before the end screen replaces
		// the load screen.
		UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":1:2:fatality1:0:0:0")}, typeof(MonoBehaviour));
		yield return new WaitForSeconds(5);
		show_endscreen = true;
		demo.show_loadscreen = false;
	}
	
	public IEnumerator WaitAction() {
		// The pause scales with @params.game_speed.
		yield return new WaitForSeconds(1 * @params.game_speed);
		RuntimeServices.SetProperty(gui.dialogs, "timeout", 10000);
		funcs.Print("*** gui.dialogs.timeout = 10000");
		// -1 marks "no choice yet". If timeout drops below zero, action 0 is forced and the loop
		// ends.
		RuntimeServices.SetProperty(gui.dialogs, "action_last", (-1));
		while (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(gui.dialogs, "action_last"), (-1))) {
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", RuntimeServices.GetProperty(gui.dialogs, "timeout"), 0))) {
				RuntimeServices.SetProperty(gui.dialogs, "action_last", 0);
			}
			yield return null;
		}
	}
	
	public IEnumerator PlayerAction(string react, string hp) {
		string action = null;
		yield return null;
		// hp must be an integer string: "-8" works, and anything else makes int.Parse throw. It is
		// added to gui.dialogs.damage.
		RuntimeServices.SetProperty(gui.dialogs, "damage", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetProperty(gui.dialogs, "damage"), int.Parse(hp)));
		// Maps action_last 0 and 2 to attack, 1 to attack_left, and 3 to attack_right. Any other
		// value leaves action null.
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(gui.dialogs, "action_last"), 0)) {
			action = "attack";
		}
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(gui.dialogs, "action_last"), 1)) {
			action = "attack_left";
		} else {
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(gui.dialogs, "action_last"), 2)) {
				action = "attack";
			} else {
				if (RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(gui.dialogs, "action_last"), 3)) {
					action = "attack_right";
				}
			}
		}
		// Action_last 1, react "2", hp "-8" gives US_CHAR_SCENARIO + ":1:2:attack_left:2:0:-8".
		// OpponentAction swaps the order to ":2:1:".
		UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":1:2:"), action), ":"), react), ":0:"), hp)}, typeof(MonoBehaviour));
	}
	
	public IEnumerator OpponentAction(string action, string react, string hp, string playerhp) {
		// The HP update goes out one frame before the opponent's scenario message.
		UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.US_UPDATE_HP, ":"), playerhp)}, typeof(MonoBehaviour));
		yield return null;
		UnityRuntimeServices.Invoke(flash.messages, "InternalMSG", new object[]{RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(@params.US_CHAR_SCENARIO, ":2:1:"), action), ":"), react), ":0:"), hp)}, typeof(MonoBehaviour));
	}
	
	public IEnumerator WWWStat(string url) {
		WWW request = new WWW(url);
		// The request is awaited, but its response is never read.
		yield return request;
	}
	
	public void Main() {
	}
}
