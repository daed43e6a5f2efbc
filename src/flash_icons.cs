/*
 * Shows a downloaded icon under the cursor and reports the pointer to the page through
 * Application.ExternalCall while that icon exists. IconLoad, run as a coroutine, sets icon_size
 * and icon; Update then keeps icon_display current, destroys the icon on release or when it is far
 * off screen, and sends position changes; OnGUI draws the shadow and icon centred on the cursor.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class flash_icons : MonoBehaviour {

	private bool icon_display;

	private Texture2D icon;

	private Texture2D icon_shadow;

	private int icon_size;

	private int mouse_lastx;

	private int mouse_lasty;

	public flash_icons() {
		this.icon_display = false;
	}

	public void Start() {
		this.icon_shadow = ((Texture2D) UnityEngine.Resources.Load("icon_shadow"));
		return;
	}

	public void Update() {
		if ((((bool) this.icon) && !UnityEngine.Application.isEditor)) {
			// With icon_size 32 on an 800 wide screen, the icon hides at x <= -32 or x >= 832.
			if ((UnityEngine.Input.mousePosition.x <= (this.icon_size * -1)) || (UnityEngine.Input.mousePosition.x >= (UnityEngine.Screen.width + this.icon_size)) || (UnityEngine.Input.mousePosition.y <= (this.icon_size * -1)) || (UnityEngine.Input.mousePosition.y >= (UnityEngine.Screen.height + this.icon_size))) {
				this.icon_display = false;
				// Holding the left button keeps the icon alive off screen, so dragging back shows
				// it again.
				if (!UnityEngine.Input.GetMouseButton(0)) {
					UnityEngine.Object.Destroy(this.icon);
				}
			}
			else {
				this.icon_display = true;
				if (UnityEngine.Input.GetMouseButtonUp(0)) {
					// Once destroyed, the bool test on icon fails next frame, stopping Update and
					// OnGUI work.
					UnityEngine.Object.Destroy(this.icon);
					UnityEngine.Application.ExternalCall("unity_receive", @params.UR_MOUSE_UP);
				}
				if (((this.mouse_lastx != UnityEngine.Input.mousePosition.x) || (this.mouse_lasty != UnityEngine.Input.mousePosition.y))) {
					UnityEngine.Application.ExternalCall("unity_receive", @params.UR_MOUSE_XY + ":" + UnityEngine.Input.mousePosition.x + ":" + UnityEngine.Input.mousePosition.y);
				}
				this.mouse_lastx = ((int) UnityEngine.Input.mousePosition.x);
				this.mouse_lasty = ((int) UnityEngine.Input.mousePosition.y);
			}
		}
		return;
	}

	public void OnGUI() {
		if ((this.icon_display && ((bool) this.icon))) {
			UnityEngine.GUI.depth = -99;
			// GUI y runs downward: height 600, mouse y 100, size 32 gives top 600 - 100 - 16 =
			// 484; the shadow is drawn first, 8 pixels larger.
			UnityEngine.GUI.DrawTexture(new Rect((UnityEngine.Input.mousePosition.x - (this.icon_size / 2)), (((UnityEngine.Input.mousePosition.y * -1) + UnityEngine.Screen.height) - (this.icon_size / 2)), (this.icon_size + 8), (this.icon_size + 8)), this.icon_shadow);
			UnityEngine.GUI.DrawTexture(new Rect((UnityEngine.Input.mousePosition.x - (this.icon_size / 2)), (((UnityEngine.Input.mousePosition.y * -1) + UnityEngine.Screen.height) - (this.icon_size / 2)), this.icon_size, this.icon_size), this.icon);
		}
		return;
	}

	public IEnumerator IconLoad(string size, string url) {
		funcs.Print(("Load icon: " + url));
		// A non-numeric size throws here, before any download starts.
		this.icon_size = int.Parse(size);
		WWW request = new WWW(("http://" + url));
		yield return request;
		if (request.isDone) {
			if (request.error == null && ((bool) request.texture)) {
				this.icon = request.texture;
				int y = 0;
				while (y < this.icon.height) {
					int x = 0;
					while (x < this.icon.width) {
						Color pixel = this.icon.GetPixel(x, y);
						// Every pixel gets alpha 0.9, so fully transparent areas become mostly
						// opaque; Apply commits the edits.
						pixel.a = 0.9f;
						this.icon.SetPixel(x, y, pixel);
						x = (x + 1);
					}
					y = (y + 1);
				}
				this.icon.Apply();
			}
			else {
				funcs.Error(("Fail to load icon: " + url));
			}
		}
	}

	public void Main() {
	}

}
