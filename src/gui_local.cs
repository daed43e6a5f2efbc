/*
 * Shows a local test panel with three mutually exclusive load modes, scene and model id fields,
 * and a LOAD button. The button sends the matching load message through flash.messages, saves the
 * choice in PlayerPrefs and removes the panel.
 */
using System;
using UnityEngine;

[Serializable]
public class gui_local : MonoBehaviour
{
	private bool inventory_mode = false;
	private bool atelye_mode = false;
	private bool battle_mode = false;
	private string scene_id = "1";
	private string model = "1";
	public void Start()
	{
		// Only inventory mode is restored from PlayerPrefs; atelye and battle mode always start
		// off.
		int loader_mode = PlayerPrefs.GetInt("loader_mode", 0);
		if(loader_mode == 1)inventory_mode = true;
		else inventory_mode = false;
		scene_id = PlayerPrefs.GetString("loader_scene", "1");
	}
	public void OnGUI()
	{
		Rect rect = new Rect(Screen.width/2-100, Screen.height/2-75, 200, 200);
		GUI.Box(rect, "JUGGERNAUT LOCAL MODE");
		GUILayout.BeginArea(rect);
		bool inv = inventory_mode;
		bool atelye = atelye_mode;
		bool bat = battle_mode;
		GUILayout.BeginVertical();
		GUILayout.Space(30);
		inventory_mode = GUILayout.Toggle(inventory_mode, "Inventory mode");
		GUILayout.Space(10);
		atelye_mode = GUILayout.Toggle(atelye_mode, "Atelye mode");
		GUILayout.Space(10);
		GUILayout.EndVertical();
		battle_mode = GUILayout.Toggle(battle_mode, "Battle mode");
		// Whichever toggle changed in this call sets the other two to its opposite: turning Atelye
		// on clears the others, while turning a mode off switches both others on.
		if(inv != inventory_mode)
		{
			atelye_mode = !inventory_mode;
			battle_mode = !inventory_mode;
		}
		else if(atelye != atelye_mode)
		{
			inventory_mode = !atelye_mode;
			battle_mode = !atelye_mode;
		}
		else if(bat != battle_mode)
		{
			atelye_mode = !battle_mode;
			inventory_mode = !battle_mode;
		}
		GUILayout.BeginVertical();
		GUILayout.Space(5);
		GUILayout.EndVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Scene id", GUILayout.Width(50));
		scene_id = GUILayout.TextField(scene_id);
		GUILayout.Label("Model id", GUILayout.Width(50));
		model = GUILayout.TextField(model);
		GUILayout.EndHorizontal();
		GUILayout.BeginVertical();
		GUILayout.Space(5);
		GUILayout.EndVertical();
		if(GUILayout.Button("LOAD"))
		{
			// Messages take the form code:scene:1:model. Battle is the fallback when neither
			// inventory nor atelye is on, even with its own toggle off, and it adds a second
			// character load message.
			if(inventory_mode)((dynamic)flash.messages).InternalMSG(""+@params.US_LOAD_USERINFO+":"+scene_id+":1:"+model);
			else if(atelye_mode)((dynamic)flash.messages).InternalMSG(""+@params.US_LOAD_ATELYE+":"+scene_id+":1:"+model);
			else
			{
				((dynamic)flash.messages).InternalMSG(""+@params.US_LOAD_BATTLE+":"+scene_id+":1:"+model);
				((dynamic)flash.messages).InternalMSG(@params.US_LOAD_CHAR+":2:2:");
			}
			if(inventory_mode)PlayerPrefs.SetInt("loader_mode", 1);
			else PlayerPrefs.SetInt("loader_mode", 0);
			PlayerPrefs.SetString("loader_scene", scene_id);
			// Destroying the component removes the panel after a single load.
			Destroy(this);
		}
		GUILayout.EndArea();
	}
}
