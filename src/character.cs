/*
 * Sets up, places, animates and removes a fighting character as a Unity component. Start may add a
 * helper component and read custom idle clip names. Init, run as a coroutine, records the model
 * ids and may swap in another model's assets from the parameters component. It then adds the
 * actions, effects, scenarios and body components in that order, waiting for effects and scenarios
 * to load. Init has to finish before SetCharacterPosition, Resurect or DestroyCharacter, because
 * they use the parameters and scenarios it assigns.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class character : MonoBehaviour {
	public bool dead = false;
	public bool godown = false;

	/// <summary>
	/// Vector3.zero here means not yet captured; Update records the bones position on the first
	/// sinking frame.
	/// </summary>
	public Vector3 deadinitpos;

	public string type;

	public string user_id;

	public string model_id;

	public bool model_id_local_scenarios = false;

	/// <summary>
	/// Holds the id as given, before Init applies any override from the parameters.
	/// </summary>
	public string model_original_id;

	public GameObject pet;

	public int size = 1;
	public bool display_helm = true;

	public object actions;

	public character_effects effects;

	public object scenarios;

	public object body;

	public object parameters;

	public bool hided = false;

	/// <summary>
	/// These defaults are replaced in Start when a custom_idle component is attached.
	/// </summary>
	public string idle_name = "idle";

	public string idle2_name = "idle2";

	public void Start() {
		if (GetComponent(typeof(maneken_parameters)))
			gameObject.AddComponent(typeof(maneken_impl));
		// The component is looked up by name, so its idle_name and idle2_name properties are read
		// late-bound at runtime.
		var cust_idle_config_comp = GetComponent("custom_idle");
		if (cust_idle_config_comp) {
			idle_name = ((string)(RuntimeServices.Coerce(RuntimeServices.GetProperty(cust_idle_config_comp, "idle_name"), typeof(string))));
			idle2_name = ((string)(RuntimeServices.Coerce(RuntimeServices.GetProperty(cust_idle_config_comp, "idle2_name"), typeof(string))));
		}
	}

	public IEnumerator Init() {
		funcs.Print("Character "+user_id+" init");
		if (animation)
			animation.animateOnlyIfVisible = false;

		model_original_id = model_id;

		parameters = GetComponent("character_parameters");

		// Only ids longer than one character are saved as the last opponent.
		if (model_id.Length > 1)
			PlayerPrefs.SetString("lastopponent", model_id);

		// The text override below is applied after this numeric one, so text wins: numeric 5 with
		// text "abc" leaves model_id as "abc".
		if (!RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(parameters, "UseAssetsOfOtherModel"), 0))
			model_id = RuntimeServices.GetProperty(parameters, "UseAssetsOfOtherModel").ToString();

		if (!RuntimeServices.EqualityOperator(RuntimeServices.GetProperty(parameters, "UseAssetsOfOtherModelText"), ""))
			model_id = ((string)(RuntimeServices.Coerce(RuntimeServices.GetProperty(parameters, "UseAssetsOfOtherModelText"), typeof(string))));

		model_id_local_scenarios = RuntimeServices.UnboxBoolean(RuntimeServices.GetProperty(parameters, "UseAssetsOfOtherModel_ScenariosLocal"));

		actions = gameObject.AddComponent("character_actions");
		effects = ((character_effects)(gameObject.AddComponent("character_effects")));
		// Effects must finish loading before the scenarios component is added.
		yield return effects.StartCoroutine_Auto(effects.LoadLocalEffects());

		scenarios = gameObject.AddComponent("character_scenarios");
		// The scenarios file finishes loading before the body component is added.
		yield return UnityRuntimeServices.Invoke(scenarios, "LoadScenariosFile", new object[0], typeof(MonoBehaviour));

		body = gameObject.AddComponent("character_body");

		hided = false;

		yield break;
	}

	public void Update() {
		if (godown) {
			var bones_tf = transform.Find("bones");
			if (bones_tf) {
				if (deadinitpos == Vector3.zero)
					deadinitpos = bones_tf.transform.position;
				// The bones sink at 1/1.5, about 0.67 units per second, and stop 1.8 units below
				// the start, roughly 2.7 seconds later.
				if (bones_tf.position.y > deadinitpos.y-1.8f)
					bones_tf.Translate(new Vector3(0, Time.deltaTime*-1/1.5f, 0), Space.World);
			}
		}
	}

	public void SetCharacterPosition(string character_type) {
		// When an inventory object exists, the inventory anchor is used, falling back to the arena
		// anchor turned -90 degrees.
		if (GameObject.Find("inventory")) {
			var inv_center = GameObject.Find("inventory_center");
			var at_arena = false;
			if (!inv_center) {
				inv_center = GameObject.Find("arena_center");
				at_arena = true;
			}
			if (inv_center) {
				transform.position = inv_center.transform.position;
				transform.rotation = inv_center.transform.rotation;
				if (at_arena)
					transform.Rotate(0, -90, 0);
			}
		} else {
			var arena_center = GameObject.Find("arena_center");
			var player_char_new = assets.player;
			var enemy_char_new = assets.enemy;
			if (arena_center) {
				switch (character_type) {
				case "player":
					transform.position = arena_center.transform.position;
					// The player faces the enemy using yaw only and steps back
					// CHARACTERS_DISTANCE. With no enemy, it moves forward along the arena's
					// facing and turns 180 degrees.
					if (enemy_char_new) {
						transform.LookAt(enemy_char_new.transform);
						transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
						transform.transform.Translate(0, 0, @params.CHARACTERS_DISTANCE*-1);
					} else {
						transform.rotation = arena_center.transform.rotation;
						transform.transform.Translate(0, 0, @params.CHARACTERS_DISTANCE);
						transform.Rotate(0, 180, 0);
					}
					break;
				case "enemy":
					transform.position = arena_center.transform.position;
					if (player_char_new) {
						transform.LookAt(player_char_new.transform);
						transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
					} else
						transform.rotation = arena_center.transform.rotation;
					// The enemy always steps back CHARACTERS_DISTANCE and drops 0.02 units,
					// whether or not a player exists.
					transform.transform.Translate(0, 0.02f*-1, @params.CHARACTERS_DISTANCE*-1);
					break;
				}
				// A per-character offset in local space is applied after placement; parameters
				// must already be set by Init.
				transform.Translate(((Vector3)(RuntimeServices.GetProperty(parameters, "TranslateAtScene"))));
			}
		}
	}

	public IEnumerator Resurect(string msg_id) {
		dead = false;
		// A short wait comes before the resurrect scenario plays.
		yield return new WaitForSeconds(0.1f);
		UnityRuntimeServices.Invoke(scenarios, "Play", new object[] { false, "global_onresurect", "0", "0", "0", msg_id, "0", "0", false, false, false, true }, typeof(MonoBehaviour));
		yield return null;
	}

	public IEnumerator DestroyCharacter(object context) {
		funcs.PrintForce("DestroyCharacter "+context);
		if (pet) {
			funcs.PrintForce("DestroyPEt "+context);
			UnityRuntimeServices.Invoke(pet.GetComponent("character_pet"), "DestroyPet", new object[0], typeof(MonoBehaviour));
		}
		funcs.PrintForce("DestroyCharacter2 "+context);
		flash.Send(@params.UCB_UNLOAD_CHAR);
		funcs.PrintForce("DestroyCharacter3 "+context);
		// Opponent icons are removed only when this object is the current enemy.
		if (assets.enemy == gameObject) {
			funcs.PrintForce("DestroyCharacter4 "+context);
			UnityRuntimeServices.Invoke(gui.icons, "RemoveOpponentIcons", new object[] { user_id }, typeof(MonoBehaviour));
			funcs.PrintForce("DestroyCharacter5 "+context);
		}
		// Waits for the onhide scenario to finish before the object is destroyed.
		yield return UnityRuntimeServices.Invoke(scenarios, "Play", new object[] { false, "onhide", "0", "0", "0", "-1", "0", "0", false, false, false, true }, typeof(MonoBehaviour));
		funcs.PrintForce("Character "+user_id+" destroyed "+context);
		Destroy(gameObject);
		funcs.PrintForce("DestroyCharacter6 "+context);
		yield return null;
	}

	public void HideAllChildAndDestroyAllEffects() {
		// Disables every renderer on this object and its children; hided records that state.
		var renderers = GetComponentsInChildren(typeof(Renderer));
		if (renderers != null) {
			for(var i = 0; i < renderers.Length; i++) {
				var renderer = (Renderer)renderers[i];
				renderer.enabled = false;
			}
		}
		hided = true;
	}

	public void Main() {
	}
}
