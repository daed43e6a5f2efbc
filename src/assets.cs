using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shared game assets on "core": the downloader and loader beside it, the two fighters, effects,
/// sounds, colours and the global scenarios.
/// </summary>
[Serializable]
public class assets : MonoBehaviour {
	public static assets_downloader downloader;
	public static assets_loader loader;
	public static GameObject player;
	public static GameObject enemy;
	public static object player_character_cache;
	public static object enemy_character_cache;
	public static sounds_manager sounds = new sounds_manager();
	public static asset_proxy effects;
	public static object scene_parameters;
	/// <summary>
	/// Text of characters/colors.list: one colour a line, "id=r,g,b" with 0..255 components.
	/// </summary>
	public static string colors;
	public static string scenarios;
	public static SortedList scenarios_cache;
	public static Material berserk_blood;
	public static Texture black_ac;
	public static Texture transparent;

	public void Awake() {
		Link();
		berserk_blood = (Material)Resources.Load("berserk_blood");
		black_ac = new Texture2D(1, 1) { name = "black_ac" };
		transparent = new Texture2D(1, 1);
	}

	private void Link() {
		downloader = (assets_downloader)GetComponent(typeof(assets_downloader));
		loader = (assets_loader)GetComponent(typeof(assets_loader));
	}

	/// <summary>
	/// An unknown id, or no colours loaded, gives white, which leaves a tint unchanged.
	/// </summary>
	public static Color ColorById(int id) {
		if (colors != null) {
			foreach (string line in colors.Split('\n')) {
				string[] kv = line.Split('=');
				if (kv.Length == 2 && kv[0].Trim() == id.ToString()) {
					string[] c = kv[1].Split(',');
					return new Color(int.Parse(c[0]) / 255f, int.Parse(c[1]) / 255f, int.Parse(c[2]) / 255f);
				}
			}
		}
		return Color.white;
	}

	/// <summary>
	/// "player" or "enemy" gives that fighter, "playerpet" or "enemypet" that fighter's pet, and
	/// anything else null.
	/// </summary>
	public static GameObject GetCharOfType(string t) {
		if (t == "player")
			return player;
		if (t == "enemy")
			return enemy;
		GameObject owner = t == "playerpet" ? player : (t == "enemypet" ? enemy : null);
		if (!owner)
			return null;
		character c = (character)owner.GetComponent("character");
		return c ? c.pet : null;
	}

	public static void SetCharOfType(GameObject go, string t) {
		if (!go)
			return;
		if (t == "player") {
			player = go;
			player_character_cache = go.GetComponent("character");
		} else {
			enemy = go;
			enemy_character_cache = go.GetComponent("character");
		}
	}

	/// <summary>
	/// A scenarios file is blocks: a line "[name]" starts a scenario and the lines up to the next
	/// header are its script of ";"-separated command lines. Text before the first header is
	/// ignored, and a name already in the cache keeps its script. Every "#maneken(stage,name);"
	/// in the text is also handed to onManeken, the stage as a number.
	/// </summary>
	public static void CreateScenariosCache(string text, SortedList cache, Action<object, object> onManeken) {
		if (text == null)
			return;
		string name = null;
		string script = string.Empty;
		foreach (string raw in (text + "\n[]").Split('\n')) {
			string line = raw.Trim();
			if (line.StartsWith("[") && line.EndsWith("]")) {
				if (name != null && !cache.ContainsKey(name))
					cache[name] = script;
				name = line.Substring(1, line.Length - 2);
				script = string.Empty;
			} else if (name != null)
				script += line + "\n";
		}
		if (onManeken == null)
			return;
		for (int i = text.IndexOf("#maneken("); i != -1; i = text.IndexOf("#maneken(", i + 1)) {
			int comma = text.IndexOf(",", i);
			int end = text.IndexOf(")", i);
			if (comma == -1 || end < comma)
				break;
			onManeken(funcs.StrToFloat(text.Substring(i + 9, comma - i - 9).Trim()), text.Substring(comma + 1, end - comma - 1).Trim());
		}
	}
}
