/*
 * Holds public references that Unity serialises and fills from the inspector: a GUI skin, scene
 * objects, materials, textures and text strings. Its one behaviour is to move its own GameObject
 * to the world origin when it starts.
 */
using UnityEngine;
using System;

[Serializable]
public class asset_gui_battle : MonoBehaviour{
	public GUISkin skin;
	
	public GameObject timeout;
	public Material timeout_mat;
	public Material timeout_opponent_mat;
	public GameObject timeout_label;
	public GameObject backstab;
	public GameObject backstab_percent;
	public GameObject backstab_bg;
	public Texture actions_bg;
	public Texture fury_progress;
	public Texture fury_border;
	public GameObject damage;
	public GameObject dialog;
	public GameObject dialog_title;
	public GameObject dialog_label;
	public GameObject infotext;	
	public GameObject fx2d_screenmask;
	public string LANGUAGE;
	
	public Texture timeout_label_texture;
	public Texture timeout_label_opponent_texture;
	public Texture timeout_label_backstab_texture;
    public Texture timeout_label_defense_texture;
	public Texture timeout_label_turnir_texture;
	public Texture wnd_wait_opponent;
	public Texture wnd_wait_battle;
	public Texture wnd_victory;
	public Texture wnd_defeat;
	public Texture wnd_ended;
	public Texture wnd_defense;
	public Texture wnd_sputnik;
    public Texture wnd_closed;
    public Texture sputnik_start;
    public Texture sputnik_end;
    
	public Texture btn_text_stat;
	public Texture btn_text_exit;
	public Texture btn_text_yes;
	public Texture btn_text_no;
    
	public string TEXT;
	public string text_fury;
	
	public void Start(){
		// Start runs once before the first frame, so any position set in the scene is replaced by
		// world coordinates (0, 0, 0).
		gameObject.transform.position = new Vector3(0, 0, 0);
	}
	
	public void Main(){
	}
}
