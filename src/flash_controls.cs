/*
 * Each frame, outside the editor, turns mouse and keyboard input into tagged messages for
 * flash.Send. Mouse handling sends a down event for either button while funcs.MouseAboveUnity
 * holds, and sends over and out events only when that test changes from the previous frame. Key
 * handling checks a fixed list of keys for down and up edges and sends the event tag, a colon and
 * a label for the key.
 */
using UnityEngine;

[System.Serializable]
public class flash_controls : MonoBehaviour {

	/// <summary>
	/// True when the previous frame found the pointer over the Unity area; it starts false, so the
	/// first message of the pair is always over, and over and out then alternate.
	/// </summary>
	private bool mouse_overunity;

	public flash_controls() {
		this.mouse_overunity = false;
	}

	public void LateUpdate() {
		if (!UnityEngine.Application.isEditor) {
			this.MouseEventsToFlash();
			this.KeysEventsToFlash();
		}
		return;
	}

	public void MouseEventsToFlash() {
		if (funcs.MouseAboveUnity()) {
			// Left and right buttons send the same message, and no matching release is sent from
			// here.
			if (UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonDown(1)) {
				flash.Send(@params.UR_MOUSE_DOWN);
			}
			if (!this.mouse_overunity) {
				flash.Send(@params.UR_MOUSE_OVER);
				this.mouse_overunity = true;
			}
		}
		else if (this.mouse_overunity) {
			flash.Send(@params.UR_MOUSE_OUT);
			this.mouse_overunity = false;
		}
		return;
	}

	public void KeysEventsToFlash() {
		// Not guarded by Input.anyKey: on the frame a lone key is let go none is held, and its key-up
		// would be lost.
		{
			this.GetKeyPress("0", "num_0");
			this.GetKeyPress("1", "num_1");
			this.GetKeyPress("2", "num_2");
			this.GetKeyPress("3", "num_3");
			this.GetKeyPress("4", "num_4");
			this.GetKeyPress("5", "num_5");
			this.GetKeyPress("6", "num_6");
			this.GetKeyPress("7", "num_7");
			this.GetKeyPress("8", "num_8");
			this.GetKeyPress("9", "num_9");
			this.GetKeyPress("q", "q");
			this.GetKeyPress("w", "w");
			this.GetKeyPress("e", "e");
			this.GetKeyPress("r", "r");
			this.GetKeyPress("t", "t");
			this.GetKeyPress("y", "y");
			this.GetKeyPress("u", "u");
			this.GetKeyPress("i", "i");
			this.GetKeyPress("o", "o");
			this.GetKeyPress("p", "p");
			this.GetKeyPress("a", "a");
			this.GetKeyPress("s", "s");
			this.GetKeyPress("d", "d");
			this.GetKeyPress("f", "f");
			this.GetKeyPress("g", "g");
			this.GetKeyPress("h", "h");
			this.GetKeyPress("j", "j");
			this.GetKeyPress("k", "k");
			this.GetKeyPress("l", "l");
			this.GetKeyPress("z", "z");
			this.GetKeyPress("x", "x");
			this.GetKeyPress("c", "c");
			this.GetKeyPress("v", "v");
			this.GetKeyPress("b", "b");
			this.GetKeyPress("n", "n");
			this.GetKeyPress("m", "m");
			this.GetKeyPress("f1", "f1");
			this.GetKeyPress("f2", "f2");
			this.GetKeyPress("f3", "f3");
			this.GetKeyPress("f4", "f4");
			this.GetKeyPress("f5", "f5");
			this.GetKeyPress("f6", "f6");
			this.GetKeyPress("f7", "f7");
			this.GetKeyPress("f8", "f8");
			this.GetKeyPress("f9", "f9");
			this.GetKeyPress("f10", "f10");
			this.GetKeyPress("f11", "f11");
			this.GetKeyPress("f12", "f12");
			this.GetKeyPress("space", "space");
			// The key Unity calls "return" is reported under the label "enter", so pressing it
			// sends the key-down tag followed by ":enter".
			this.GetKeyPress("return", "enter");
			this.GetKeyLRPress("ctrl", "control");
			this.GetKeyLRPress("alt", "alt");
			this.GetKeyLRPress("shift", "shift");
		}
		return;
	}

	/// <summary>
	/// Down and up are tested independently, so a key pressed and released within one frame sends
	/// both messages, down first; pressing q, for example, sends the key-down tag plus ":q".
	/// </summary>
	public void GetKeyPress(string key, string returnkey) {
		if (UnityEngine.Input.GetKeyDown(key)) {
			flash.Send(@params.UR_KEYDOWN + ":" + returnkey);
		}
		if (UnityEngine.Input.GetKeyUp(key)) {
			flash.Send(@params.UR_KEYUP + ":" + returnkey);
		}
		return;
	}

	/// <summary>
	/// Both sides share one label, so holding left shift and then pressing right shift sends a
	/// second down for "shift", and downs and ups need not pair up.
	/// </summary>
	public void GetKeyLRPress(string key, string returnkey) {
		if ((UnityEngine.Input.GetKeyDown(("left " + key)) || UnityEngine.Input.GetKeyDown(("right " + key)))) {
			flash.Send(@params.UR_KEYDOWN + ":" + returnkey);
		}
		if ((UnityEngine.Input.GetKeyUp(("left " + key)) || UnityEngine.Input.GetKeyUp(("right " + key)))) {
			flash.Send(@params.UR_KEYUP + ":" + returnkey);
		}
		return;
	}

	public void Main() {
	}

}
