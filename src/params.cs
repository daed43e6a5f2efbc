using System;
using UnityEngine;

/// <summary>
/// Message codes of the page protocol, reaction bits, and the game's settings and shared state.
/// Codes are digit strings: 1xx characters, 2xx settings, 3xx game life, 4xx scene loads, 5xx
/// dialogs and icons, 6xx battle flow (page to game); 8xx callbacks and 9xx reports (game to page).
/// </summary>
public static class @params {
	// Characters.
	public const string US_LOAD_CHAR = "100";
	public const string US_CHAR_PARAMS = "101";
	public const string US_CHAR_RESURECT = "102";
	public const string US_CHAR_SCENARIO = "103";
	public const string US_PET_SCENARIO = "104";
	public const string US_CHAR_HP = "105";
	public const string US_UPDATE_HP = "106";
	public const string US_UPDATE_OPPONENT_HP = "107";
	public const string US_BERSERK = "108";
	public const string US_BAF = "109";
	public const string US_ANIMDATA = "110";
	public const string US_ANIMDATA_PET = "111";
	public const string US_CHANGE_ATELYE_PART = "112";
	// Settings.
	public const string US_GAME_URL = "200";
	public const string US_GRAPHICS_QUALITY = "201";
	public const string US_GAME_INIT_SPEED = "202";
	public const string US_CAMERA_MODE = "203";
	public const string US_GRAPHICS_MODE = "204";
	public const string US_LANGUAGE = "205";
	public const string US_GAME_SPEED = "206";
	public const string US_ADDITION_ANIMATION = "207";
	public const string US_LOAD_ARMOR = "208";
	public const string US_LIGHT_ARENA = "209";
	public const string US_SOUND_VOLUME = "210";
	public const string US_DISPLAY_FPS = "211";
	// Game life.
	public const string US_UNITY_UNLOAD = "300";
	public const string SS_UNITY_LOG = "301";
	public const string US_QUIT_GAME = "302";
	public const string US_DESTROY_ALL = "303";
	public const string US_UNITY_RESTART = "304";
	// Scene loads.
	public const string US_LOAD_USERINFO = "400";
	public const string US_LOAD_ATELYE = "401";
	public const string US_LOAD_BATTLE = "402";
	public const string US_LOAD_BATTLE_SPUTNIK = "403";
	public const string US_LOAD_DEMO = "404";
	// Dialogs and icons.
	public const string US_SHOW_MESSAGE = "500";
	public const string US_SHOW_DIALOG = "501";
	public const string US_SHOW_TEXT = "502";
	public const string US_START_DRAG = "503";
	public const string US_ADD_EFF_ICON = "504";
	public const string US_REMOVE_EFF_ICON = "505";
	// Battle flow.
	public const string US_WAIT_OPPONENT = "600";
	public const string US_ACTION = "601";
	public const string US_ACTION_NEXT = "602";
	public const string US_WAIT_BATTLE = "603";
	public const string US_FINISH_BATTLE = "604";
	public const string US_BACK_STAB = "605";
	public const string US_DAMAGE = "606";
	public const string US_FURY = "607";
	public const string US_TIMEOUT = "608";
	public const string US_OPPONENT_TIMEOUT = "609";
	public const string US_DEFENSE_TIMEOUT = "610";
	public const string US_BLOCK_ACTION = "611";
	// Callbacks to the page.
	public const string UCB_LOAD_CHAR = "800";
	public const string UCB_UNLOAD_CHAR = "801";
	public const string UCB_UPDATE_STATS = "802";
	public const string UCB_FINISH_BATTLE = "803";
	public const string UCB_DISPLAY_ACTION = "804";
	public const string UCB_HIDE_ACTION = "805";
	public const string UCB_WAIT_OPPONENT = "806";
	// Reports to the page.
	public const string UR_READY = "900";
	public const string UR_LOAD_COMPLETE = "901";
	public const string UR_LOG = "902";
	public const string UR_PROGRESS = "903";
	public const string UR_PROCESS_START = "904";
	public const string UR_PROCESS_REACT = "905";
	public const string UR_PROCESS_FINISH = "906";
	public const string UR_MOUSE_XY = "910";
	public const string UR_MOUSE_UP = "911";
	public const string UR_MOUSE_DOWN = "912";
	public const string UR_MOUSE_OVER = "913";
	public const string UR_MOUSE_OUT = "914";
	public const string UR_KEYDOWN = "915";
	public const string UR_KEYUP = "916";
	public const string UR_SHAKE = "920";
	public const string UR_ACTION = "930";
	public const string UR_SPUTNIK_ACTION = "931";
	public const string UR_BACK_STAB = "932";
	public const string UR_FURY = "933";
	public const string UR_DIALOG_HANDLER = "934";
	public const string UR_ART_INFO = "935";
	public const string UR_FINISH_BATTLE = "940";
	public const string UR_FINISH_BATTLE_SKIP_STATISTIC = "941";

	/// <summary>
	/// Reaction bits of a scenario's reaction mask.
	/// </summary>
	public const int REACT_DODGE = 1;
	public const int REACT_DMG = 2;
	public const int REACT_CRIT = 4;
	public const int REACT_DEATH = 8;
	public const int REACT_BLOCK = 16;
	public const int REACT_HEAL = 32;

	public static string url_assets = string.Empty;
	/// <summary>
	/// Battle time scale; US_GAME_INIT_SPEED stores its value times 1.1.
	/// </summary>
	public static float game_speed = 1.1f;
	public static string LANGUAGE = "ru";
	public static string log = string.Empty;
	public static string VERSION = "headless 1.0";
	public static bool DETAILED_LOG = false;
	public static bool DISPLAY_FPS = false;
	public static bool CONSOLE_VISIBLE = false;
	public static bool SOUND_ENABLED = true;
	public static bool MANEKEN_USE = true;
	public static bool ADDITIONAL_ANIMATIONS = true;
	public static bool LOAD_ARMOR = true;
	public static bool LOAD_LIGHT_ARENA = false;
	public static bool LIGHTMODE = false;
	public static bool is_msg_finish_battle = false;
	public static bool is_sputnik_battle = false;
	public static bool SS_SEND_FINISH_BATTLE = true;
	public static bool SS_FINISH_BATTLE_SHOW_STAT = true;
	public static bool is_opponent_in_react_dmg = false;
	public static int CAMERA_MODE = 0;
	/// <summary>
	/// Armour slots of a set mask (bits 0..9); higher bits are cut off.
	/// </summary>
	public static int ARMOR_MAXSET = 10;
	/// <summary>
	/// Bytes the bundle cache may hold before it is compressed.
	/// </summary>
	public static int ASSETS_CACHE_SIZE = 64 * 1024 * 1024;
	public static float CHARACTERS_DISTANCE = 1.5f;
	public static float SCENARIOS_REACTWAIT = 0.5f;
	public static float GHOST_TIMEOUT = 2f;
	public static float FX_TIMEOUT = 5f;
	/// <summary>
	/// -1 means none.
	/// </summary>
	public static float opponent_updated_hp = -1;
	public static float opponent_hp_stage = -1;
	public static Color[] last_hair_color = null;
	public static Color[] last_face_color = null;

	/// <summary>
	/// The reason is only a label for the log.
	/// </summary>
	public static void is_opponent_in_react_dmg_set(string reason, bool v) {
		funcs.PrintDetailed("is_opponent_in_react_dmg = " + v + " (" + reason + ")");
		is_opponent_in_react_dmg = v;
	}

	public static void opponent_updated_hp_set(string reason, float v) {
		funcs.PrintDetailed("opponent_updated_hp = " + v + " (" + reason + ")");
		opponent_updated_hp = v;
	}

	/// <summary>
	/// Tell the page that the message with this id began, reached its reaction, or finished. The id
	/// "-1" marks internal messages and sends nothing.
	/// </summary>
	public static void SendToFlashProcessStart(string msg_id) {
		SendProcess(UR_PROCESS_START, msg_id);
	}

	public static void SendToFlashProcessReact(string msg_id) {
		SendProcess(UR_PROCESS_REACT, msg_id);
	}

	public static void SendToFlashProcessFinish(string msg_id) {
		SendProcess(UR_PROCESS_FINISH, msg_id);
	}

	private static void SendProcess(string code, string msg_id) {
		if (msg_id != "-1")
			flash.Send(code + ":" + msg_id);
	}
}
