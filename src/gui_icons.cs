/*
 * Keeps a list of effect icons and draws them as a player column on the left and an enemy column
 * on the right. AddIcon stores an entry at once without a texture, then downloads the image, fades
 * it to 70% alpha and fills it in through AddIconTexture. Each OnGUI pass draws one icon per
 * sixth-slot key and side, with a count badge, a hover tooltip and a click that requests item
 * info. RemoveIcon and RemoveOpponentIcons drop entries by effect id or by user id.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class gui_icons : MonoBehaviour
{
	/// <summary>
	/// Each entry is an object[] of is_my_icon, texture, add time, remain time, artikulId, alt,
	/// lng_sec, effect_id, user_id, description and 1; the other methods read these slots by index.
	/// </summary>
	private UnityScript.Lang.Array icons = new UnityScript.Lang.Array();
	private float posY = 50;
	private Vector2 size = new Vector2(32, 32);
	private float posXBorder = 2;
	private float posYBorder = 2;
	private Component gui_battle;
	/// <summary>
	/// Set to 1 on a click and lowered every Update, so clicks within about a second of the last
	/// one are ignored.
	/// </summary>
	private float pressed = 0;
	private dynamic gui;
	private UnityScript.Lang.Array cooldown = new UnityScript.Lang.Array();
	public void Start()
	{
		gui = GetComponent("gui");
	}
	public void Update()
	{
		if(pressed > 0)pressed -= funcs.RealDeltaTime();
	}
	public void OnGUI()
	{
		if(!gui_battle)
		{
			GameObject go = GameObject.Find("gui_battle");
			if(go)
			{
				gui_battle = go.GetComponent("asset_gui_battle");
			}
			else return;
		}
		int y_pos_enemy = 0;
		int y_pos_player = 0;
		string t_tooltip = null;
		float mouse_x = Input.mousePosition.x;
		float mouse_y = Screen.height-Input.mousePosition.y;
		if(icons.length == 0)return;
		object enemy_user_id = funcs.GetEnemyUserId();
		object player_user_id = funcs.GetPlayerUserId();
		Hash hash = new Hash();
		// The first pass counts entries per sixth-slot key, split by whether slot 8 equals the
		// player's user id; for example, two player entries and one enemy entry with the same key
		// give {2, 1, false}.
		for (int i = 0; i < icons.length; i++)
		{
			object[] entry = (object[])icons[i];
			string id = (string)entry[5];
			string uid = (string)entry[8];
			object[] counts = (object[])hash[id];
			if(counts == null)
			{
				if(Equals(uid, player_user_id))hash[id] = new object[]{1, 0, false}; else hash[id] = new object[]{0, 1, false};
			}
			else if(Equals(uid, player_user_id))counts[0] = (int)counts[0] + 1; else counts[1] = (int)counts[1] + 1;
		}
		for (int i = 0; i < icons.length; i++)
		{
			object[] entry = (object[])icons[i];
			Texture icon = (Texture)entry[1];
			string artikulId = (string)entry[4];
			string unicalID = (string)entry[5];
			object[] counts = (object[])hash[unicalID];
			int enemy_count = 0;
			int player_count = 0;
			if(counts == null)
			{
				continue;
			}
			else
			{
				// The third element marks a key as already drawn in this pass, so later entries
				// with the same key are skipped.
				if(Equals(counts[2], true))
				{
					continue;
				}
				else
				{
					player_count = (int)counts[0];
					enemy_count = (int)counts[1];
					// A new array is stored rather than mutating counts, so the counts read above stay
					// the same for this frame.
					hash[unicalID] = new object[]{counts[0], counts[1], true};
				}
			}
			float mx = posXBorder;
			float my = 0;
			if(player_count > 0)
			{
				y_pos_player++;
				// The row counters are raised before use, so the first icon sits one row down: 50
				// + (32 + 2) * 1 = 84.
				my = posY + (size.y + posYBorder)*y_pos_player;
				DrawIcon(icon, player_count, mx, my, size.x, size.y);
				if(mouse_x > mx && mouse_x < mx+size.x && mouse_y > my && mouse_y < my+size.y)
				{
					t_tooltip = unicalID;
					if(pressed <= 0 && Input.GetMouseButtonDown(0))
					{
						pressed = 1;
						funcs.Print("UR_ART_INFO "+artikulId);
						flash.Send(""+@params.UR_ART_INFO+":"+artikulId);
					}
				}
			}
			if(enemy_count > 0)
			{
				y_pos_enemy++;
				mx = Screen.width - size.x - posXBorder;
				my = posY + (size.y + posYBorder)*y_pos_enemy;
				DrawIcon(icon, enemy_count, mx, my, size.x, size.y);
				if(mouse_x > mx && mouse_x < mx+size.x && mouse_y > my && mouse_y < my+size.y)
				{
					t_tooltip = unicalID;
					if(pressed <= 0 && Input.GetMouseButtonDown(0))
					{
						pressed = 1;
						funcs.Print("UR_ART_INFO "+artikulId);
						flash.Send(""+@params.UR_ART_INFO+":"+artikulId);
					}
				}
			}
		}
		// Show clears the text a frame later, so the tooltip lasts only while the mouse stays over
		// an icon.
		if(t_tooltip != null)gui.tooltip.StartCoroutine(gui.tooltip.Show(t_tooltip));
	}
	public void DrawIcon(object icon, object count, object cx, object cy, object sx, object sy)
	{
		float x = Convert.ToSingle(cx);
		float y = Convert.ToSingle(cy);
		float w = Convert.ToSingle(sx);
		float h = Convert.ToSingle(sy);
		Texture texture = icon as Texture;
		if(texture)GUI.DrawTexture(new Rect(x, y, w, h), texture);
		else GUI.Box(new Rect(x, y, w, h), "");
		// The badge is drawn only when several entries share a key; one-digit counts are shifted 5
		// pixels right.
		if(Convert.ToSingle(count) > 1)
		{
			GUI.DrawTexture(new Rect(x, y + (h/2) + 5, 15, 10), assets.black_ac);
			GUIContent content = new GUIContent();
			content.text = count.ToString();
			if(content.text.Length==1)GUI.Label(new Rect(x + 5, y + (h/2) - 2, 30, 30), content);
			else GUI.Label(new Rect(x, y + (h/2) - 2, 30, 30), content);
		}
	}
	public IEnumerator AddIcon(string user_id, string url, float remain_time, string artikulId, string alt, string lng_sec, string effect_id, string description)
	{
		// Effect ids are kept unique, so a repeat is dropped; a remain time of 0 is stored as -1.
		if(IsIconExist(effect_id))yield break;
		if(remain_time == 0)remain_time = -1;
		bool is_my_icon = true;
		string pid = "-1";
		string eid = "-1";
		if(assets.player)
		{
			pid = ((dynamic)assets.player.GetComponent("character")).user_id;
			if(!Equals((object)((dynamic)assets.player.GetComponent("character")).user_id, user_id))is_my_icon = false;
		}
		if(assets.enemy)eid = ((dynamic)assets.enemy.GetComponent("character")).user_id;
		// An icon for neither the player nor the loaded enemy is dropped before anything is
		// stored.
		if(!is_my_icon && assets.enemy && !Equals((object)((dynamic)assets.enemy.GetComponent("character")).user_id, user_id))yield break;
		Texture2D texture = null;
		if(description != String.Empty)description = "\n"+description;
		funcs.Print("ADD ICON "+is_my_icon+" "+user_id+" "+pid+" "+eid+" "+icons.length );
		// The entry is stored before the download, so it draws as an empty box until its texture
		// arrives, and it stays a box if the download fails.
		icons.Add(new object[]{is_my_icon, texture, Time.time, remain_time, artikulId, alt, lng_sec, effect_id, user_id, description, 1});
		WWW www = new WWW("http://"+url);
		yield return www;
		if(www.isDone && www.error == null)texture = www.texture;
		if(texture)for (int y = 0; y < texture.height; y++)  {
			for (int x = 0; x < texture.width; x++)  {
				Color color = texture.GetPixel(x, y);
				color.a = 0.7f;
				texture.SetPixel(x,y,color);
			}
		}
		if(texture)
		{
			texture.Apply();
		}
		// The texture goes to every entry with this effect id; if the icon was removed during the
		// download, nothing matches.
		AddIconTexture(texture, effect_id);
	}
	public void RemoveIcon(string effect_id)
	{
		if(icons.length == 0)return;
		for (int i = 0; i < icons.length; i++)
		{
			if(Equals(((object[])icons[i])[7], effect_id))
			{
				// Stepping i back after RemoveAt rechecks the element that shifted into this
				// index, so adjacent matches are all removed.
				icons.RemoveAt(i);
				i--;
			}
		}
	}
	public void AddIconTexture(Texture2D icon, string effect_id)
	{
		if(icons.length == 0)return;
		for (int i = 0; i < icons.length; i++)
		{
			if(Equals(((object[])icons[i])[7], effect_id))
			{
				((object[])icons[i])[1] = icon;
			}
		}
	}
	public bool IsIconExist(string effect_id)
	{
		bool result = false;
		if(icons.length > 0)
		for (int i = 0; i < icons.length; i++)
		{
			if(Equals(((object[])icons[i])[7], effect_id))
			{
				result = true;
				break;
			}
		}
		return result;
	}
	public void RemoveOpponentIcons(string user_id)
	{
		if(icons.length == 0)return;
		for (int i = 0; i < icons.length; i++)
		{
			if(Equals(((object[])icons[i])[8], user_id))
			{
				icons.RemoveAt(i);
				i--;
			}
		}
	}
}
