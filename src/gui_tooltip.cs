/*
 * Draws a hover tooltip near the mouse once it has been requested for 1.2 seconds in a row. Show
 * sets the text and clears it again a frame later, so callers must keep calling it, and Update
 * resets the delay whenever the text is empty.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class gui_tooltip : MonoBehaviour
{
	private dynamic gui;
	private Component gui_battle;
	private string tooltip = String.Empty;
	private float tooltip_delay = 1.2f;
	private float tooltip_delayer = 0;
	private GUIStyle tooltip_style;
	public void Start()
	{
		gui = GetComponent("gui");
	}
	public void OnGUI()
	{
		if(!gui_battle)
		{
			GameObject go = GameObject.Find("gui_battle");
			if(go)
			{
				gui_battle = go.GetComponent("asset_gui_battle");
				tooltip_style = ((dynamic)gui_battle).skin.GetStyle("tooltip");
			}
		}
		if(tooltip != String.Empty)
		{
			gui.cursor.SetLink();
			if(tooltip_delayer < tooltip_delay)return;
			GUI.skin = ((dynamic)gui_battle).skin;
			GUI.skin.font = gui.unicode_font;
			float mx = Input.mousePosition.x + 10;
			float my = Screen.height-Input.mousePosition.y;
			float rw = 150 + tooltip.Length;
			// Size grows with text length: a 45-character tip gets width 195 and height 34 + 5 * 2
			// = 44.
			float rh = 34 + 5 * (tooltip.Length / 20);
			// Near the right or bottom edge of the screen, the box flips to the left of or above
			// the cursor.
			if(mx > (Screen.width - rw/1.5f))mx = Input.mousePosition.x - rw;
			if(Input.mousePosition.y < rh)my -= rh;
			GUI.Box(new Rect(mx, my, rw, rh), tooltip, new GUIStyle(tooltip_style));
		}
	}
	public void Update()
	{
		if(tooltip == String.Empty)tooltip_delayer = 0;
		else tooltip_delayer += Time.deltaTime;
	}
	public IEnumerator Show(string new_tooltip)
	{
		tooltip = new_tooltip;
		yield return null;
		tooltip = String.Empty;
	}
}
