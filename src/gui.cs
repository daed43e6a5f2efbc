using System;
using UnityEngine;

/// <summary>
/// The GUI parts on "core": static links for scripts, instance members for those reaching them
/// through dynamic, and the GUI scene data (blank placeholders headless).
/// </summary>
[Serializable]
public class gui : MonoBehaviour {
	public static gui_controlpanel controlpanel;
	public static gui_console console;
	public static gui_dialogs dialogs;
	public static gui_icons icons;
	public gui_cursor cursor;
	public gui_tooltip tooltip;
	public Font unicode_font;
	public Texture cursor_default;
	public Texture cursor_link;
	public GUIStyle styleControlpanelList;

	public void Awake() {
		Link();
		unicode_font = new Font();
		cursor_default = new Texture2D(32, 32) { name = "cursor_default" };
		cursor_link = new Texture2D(32, 32) { name = "cursor_link" };
		styleControlpanelList = new GUIStyle();
	}

	private void Link() {
		controlpanel = (gui_controlpanel)GetComponent(typeof(gui_controlpanel));
		console = (gui_console)GetComponent(typeof(gui_console));
		dialogs = (gui_dialogs)GetComponent(typeof(gui_dialogs));
		icons = (gui_icons)GetComponent(typeof(gui_icons));
		cursor = (gui_cursor)GetComponent(typeof(gui_cursor));
		tooltip = (gui_tooltip)GetComponent(typeof(gui_tooltip));
	}
}
