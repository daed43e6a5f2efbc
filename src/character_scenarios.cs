/*
 * Runs a character's or pet's scripted battle sequences. A scenario name is looked up in this
 * component's cache, which is built from a downloaded .scenarios file, or in the shared cache for
 * names starting with "global". Play then runs the text one ';'-separated command at a time,
 * yielding for waits, nested scenarios and animations. Commands can act on the opponent, branch on
 * the reaction bitmask, the loaded weapon type or a random roll, and pass hit-point popups to
 * ShowHP. LoadScenariosFile has to finish before Play can find any scenario from this component's
 * own cache.
 */
using UnityEngine;
using System.Collections;
using System;
using Boo.Lang.Runtime;

[Serializable]
public class character_scenarios : MonoBehaviour	{
	/// <summary>
	/// Raw text of the last .scenarios file that loaded without error; the cache is built from it.
	/// </summary>
	public string file;
	/// <summary>
	/// True only while a non-immediate Play is running, from the point its text is found until its
	/// final cleanup. Immediate plays never set it.
	/// </summary>
	public bool playing;
	/// <summary>
	/// Set by every Play that finds its text, but cleared only when a non-immediate Play ends, so
	/// an immediate play can leave a name behind.
	/// </summary>
	public string playing_name;
	/// <summary>
	/// Name of the non-immediate scenario in progress, after any replacement; empty when none is
	/// running.
	/// </summary>
	public string current;
	/// <summary>
	/// Maps scenario names to command text for this character. It is created on the first
	/// successful load and the same instance is passed to assets.CreateScenariosCache on later
	/// loads.
	/// </summary>
	public System.Collections.SortedList scenarios_cache;
	/// <summary>
	/// Turned on when a non-immediate, non-reaction Play starts while nothing else is playing,
	/// switched by fxtrail commands, and reset to false at the end of every Play.
	/// </summary>
	public bool weapon_trail;
	/// <summary>
	/// Receives [stage, name] pairs through ManekenActionsAdd while the cache is being built.
	/// </summary>
	public UnityScript.Lang.Array maneken_actions;

	public character_scenarios ()	{
		playing = false;
		playing_name = string.Empty;
		current = string.Empty;
		weapon_trail = false;
		// Starts empty; it grows only through ManekenActionsAdd.
		maneken_actions = new object[] {
			
		};
	}

	/// <summary>
	/// Coroutine that runs one scenario. immediately skips the playing/current bookkeeping; top
	/// marks the outermost call, and nested calls made from here pass false; a truthy skip
	/// suppresses play and playpart; user_hp and opponent_hp are from this object's point of view.
	/// reaction and dmgtype are numeric strings, because int.Parse and string comparisons are used
	/// on them.
	/// </summary>
	public System.Collections.IEnumerator Play (bool immediately, string scenario, string reaction, string user_hp, string opponent_hp, string msg_id, string dmgtype, string absorb, object top, object skip, object calledFromAOE, bool isOpponentReal)	{
		// The requested name is kept before any replacement, and play/playpart pass this name on
		// to the actions component.
		string scenario_name = scenario;
		// owner is used only after the command loop, to read dead, actions and idle_name.
		object owner = GetComponent ("character");
		if (!RuntimeServices.ToBool (owner))
			owner = GetComponent ("character_pet");
		// An empty or null name ends the coroutine before any state is changed.
		if (scenario == string.Empty || scenario == null)
			yield break;
		bool actions_hidden = false;
		// Applies only to an outermost "magic..." scenario whose damage type is not "0", "1" or
		// "256". Battle actions that are on get hidden, and actions_hidden records this so the AOE
		// check after the loop can turn them back on.
		if (RuntimeServices.ToBool (top) && scenario.Length > 4 && dmgtype != "0" && dmgtype != "1" && dmgtype != "256" && scenario.Substring (0, 5) == "magic") {
			funcs.Print ("Display actions from top scenario!! BATTLE_ACTION = false " + RuntimeServices.GetProperty (gui.dialogs, "battle_action"));
			if (RuntimeServices.ToBool (RuntimeServices.GetProperty (gui.dialogs, "battle_action"))) {
				RuntimeServices.SetProperty (gui.dialogs, "battle_action", false);
				funcs.Print ("*** gui.dialogs.battle_action = false 1");
				actions_hidden = true;
			}
		}
		// With additional animations off, variants fold into base names. For example,
		// "attack_uppercot" becomes "attack", and any name longer than 9 characters that starts
		// with "react_dmg" becomes "react_dmg". A bare "react_dmg" is 9 characters long, so it
		// stays as it is.
		if (!@params.ADDITIONAL_ANIMATIONS) {
			funcs.Print ("\tReplace scenario: " + scenario + " executed by " + transform.name + " because of additional animations off");
			if (scenario == "attack_force" || scenario == "attack_uppercot")
				scenario = "attack";
			else if (scenario.Length > 9 && scenario.Substring (0, 9) == "react_dmg")
				scenario = "react_dmg";
			else if (scenario.Length > 11 && scenario.Substring (0, 11) == "react_death")
				scenario = "react_death";
		}
		// The trail is switched on only for a fresh, non-immediate action. Reactions and nested
		// calls made while playing is already true do not turn it on.
		if (!immediately && !scenario.Contains ("react_") && !playing)
			weapon_trail = true;
		string scenario_text = (string)RuntimeServices.Coerce (GetScenarioByName (scenario), typeof (string));
		// Idle names are exempt. For other names longer than 4 characters, a missing entry falls
		// back by prefix: "magic_x" retries as "magic" and "attack_x" as "attack". The length
		// check keeps Substring(0, 5) in range.
		if (scenario_text == null && scenario != "onidle" && scenario != "onidle3" && scenario.Length > 4) {
			funcs.Print ("\tScenario not found: " + scenario + " executed by " + transform.name + " try to replace");
			if (scenario.Substring (0, 5) == "magic")
				scenario = "magic";
			else if (scenario.Substring (0, 5) == "attac")
				scenario = "attack";
			scenario_text = (string)RuntimeServices.Coerce (GetScenarioByName (scenario), typeof (string));
		}
		// From here on, scenario holds the command text instead of the name. If nothing was found,
		// the name string itself goes on to be cleaned and parsed.
		if (scenario_text != null) {
			if (!immediately) {
				playing = true;
				current = scenario;
				if (@params.DETAILED_LOG && scenario != "onidle" && scenario != "onidle3")
					funcs.Print ("\tScenario: " + scenario + " executed by " + transform.name);
			}
			playing_name = scenario;
			scenario = scenario_text;
		} else if (scenario != "onidle" && scenario != "onidle3")
			funcs.Print ("\tScenario not found: " + scenario + " executed by " + transform.name);
		// scenario now holds the cleaned text, and the "play(death" check after the loop searches
		// this text.
		scenario = funcs.StrClean (scenario);
		// Each flag, once set, drops every following line until the line whose function part
		// equals the matching closing marker (for example "ifreact#"). A block ends at the first
		// such marker, so these blocks do not nest.
		bool skip_ifreact = false;
		bool skip_ifnotreact = false;
		bool skip_ifweapon = false;
		bool skip_ifnotweapon = false;
		bool skip_random = false;
		// Random group ids already taken during this Play call; the list is local, so groups reset
		// with each call.
		UnityScript.Lang.Array random_used = new object[0];
		bool stop = false;
		// StrSeparate returns null after the last ';'-separated line, which ends the loop; 100000
		// only caps the loop count.
		for (int i = 0; i < 100000; i++) {
			string line = funcs.StrSeparate (scenario, i, ";");
			if (line == null)
				break;
			string target = "this";
			// A line that starts with "enemy" and is longer than 5 characters has that prefix
			// removed, and GetReceiver then resolves its target to the opponent. A bare "enemy"
			// line stays targeted at this object.
			if (line.Length > 5 && line.Substring (0, 5) == "enemy") {
				line = line.Substring (5, line.Length - 5);
				target = "enemy";
			}
			// The break command only sets stop, so the loop ends when it reads the next line.
			if (stop)
				break;
			// Skip checks come before command dispatch, so commands inside a skipped block never
			// run, including other # conditions.
			if (skip_ifreact) {
				if (funcs.SubPartFunc (line) == "ifreact#")
					skip_ifreact = false;
				continue;
			}
			if (skip_ifnotreact) {
				if (funcs.SubPartFunc (line) == "ifnotreact#")
					skip_ifnotreact = false;
				continue;
			}
			if (skip_ifweapon) {
				if (funcs.SubPartFunc (line) == "ifweapon#")
					skip_ifweapon = false;
				continue;
			}
			if (skip_ifnotweapon) {
				if (funcs.SubPartFunc (line) == "ifnotweapon#")
					skip_ifnotweapon = false;
				continue;
			}
			if (skip_random) {
				if (funcs.SubPartFunc (line) == "random#")
					skip_random = false;
				continue;
			}
			// Commands handled before the else-if chain end with continue; the commands in the
			// chain further down fall through to the next loop pass on their own.
			string func = funcs.SubPartFunc (line);
			// Sets walk_speed on the target's character_pet component; the default is 1.
			if (func == "pet_walk_speed") {
				RuntimeServices.SetProperty (RuntimeServices.Invoke (GetReceiver (target), "GetComponent", new object[] {
					"character_pet"
				}), "walk_speed", funcs.StrToFloat (funcs.SubPartParam (line, 0, "1")));
				continue;
			}
			// pet_pos applies its offset only when no "inventory" object exists, and
			// pet_inventory_pos only when one does, so one script can hold both.
			if (func == "pet_pos") {
				if (!GameObject.Find ("inventory"))
					UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.Invoke (GetReceiver (target), "GetComponent", new object[] {
						"character_pet"
					}), "SetOffset", new object[] {
						funcs.SubPartParam (line, 0, "1.2"),
						funcs.SubPartParam (line, 1, "0"),
						funcs.SubPartParam (line, 2, "0.6")
					}, typeof (MonoBehaviour));
				continue;
			}
			// Passes three floats to PetStartPos on the target's pet, each defaulting to 0;
			// skipped while an inventory object exists.
			if (func == "pet_start_pos") {
				if (!GameObject.Find ("inventory"))
					UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.Invoke (GetReceiver (target), "GetComponent", new object[] {
						"character_pet"
					}), "PetStartPos", new object[] {
						funcs.StrToFloat (funcs.SubPartParam (line, 0, "0")),
						funcs.StrToFloat (funcs.SubPartParam (line, 1, "0")),
						funcs.StrToFloat (funcs.SubPartParam (line, 2, "0"))
					}, typeof (MonoBehaviour));
				continue;
			}
			if (func == "pet_inventory_pos") {
				if (GameObject.Find ("inventory"))
					UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.Invoke (GetReceiver (target), "GetComponent", new object[] {
						"character_pet"
					}), "SetOffset", new object[] {
						funcs.SubPartParam (line, 0, "1.2"),
						funcs.SubPartParam (line, 1, "0"),
						funcs.SubPartParam (line, 2, "0.6")
					}, typeof (MonoBehaviour));
				continue;
			}
			// Moves the target's character by a vector offset, and only inside the inventory.
			// PropagateValueTypeChanges writes the changed position back through the dynamically
			// fetched transform.
			if (func == "person_inventory_offset") {
				if (GameObject.Find ("inventory")) {
					object person = UnityScript.Lang.UnityRuntimeServices.Invoke (GetReceiver (target), "GetComponent", new object[] {
						"character"
					}, typeof (MonoBehaviour));
					object position = RuntimeServices.InvokeBinaryOperator ("op_Addition", RuntimeServices.GetProperty (RuntimeServices.GetProperty (person, "transform"), "position"), new Vector3 (funcs.StrToFloat (funcs.SubPartParam (line, 0, "0")), funcs.StrToFloat (funcs.SubPartParam (line, 1, "0")), funcs.StrToFloat (funcs.SubPartParam (line, 2, "0"))));
					object person_transform = RuntimeServices.GetProperty (person, "transform");
					RuntimeServices.SetProperty (person_transform, "position", position);
					UnityScript.Lang.UnityRuntimeServices.PropagateValueTypeChanges (new UnityScript.Lang.UnityRuntimeServices.ValueTypeChange[] {
						new UnityScript.Lang.UnityRuntimeServices.MemberValueTypeChange (person, "transform", person_transform)
					});
				}
				continue;
			}
			// Runs another scenario on the target's own scenarios component, with top forced to
			// false. When param 1 is "1", this coroutine yields on that call and so waits for it;
			// otherwise it goes on at once.
			if (func == "scenario") {
				if (funcs.SubPartParam (line, 1, "0") == "1")
					yield return UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "scenarios"), "Play", new object[] {
						immediately,
						funcs.SubPartParam (line, 0, "0"),
						reaction,
						user_hp,
						opponent_hp,
						msg_id,
						dmgtype,
						absorb,
						false,
						skip,
						calledFromAOE,
						isOpponentReal
					}, typeof (MonoBehaviour));
				else
					UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "scenarios"), "Play", new object[] {
						immediately,
						funcs.SubPartParam (line, 0, "0"),
						reaction,
						user_hp,
						opponent_hp,
						msg_id,
						dmgtype,
						absorb,
						false,
						skip,
						calledFromAOE,
						isOpponentReal
					}, typeof (MonoBehaviour));
				continue;
			}
			// Waits param 0 seconds in scaled time; the default is 0.
			if (func == "wait") {
				yield return new WaitForSeconds (funcs.StrToFloat (funcs.SubPartParam (line, 0, "0")));
				continue;
			}
			if (func == "print") {
				funcs.Print ("Scenarios print: " + funcs.SubPartParam (line, 0, " "));
				continue;
			}
			if (func == "cam") {
				UnityScript.Lang.UnityRuntimeServices.Invoke (battle.cam, "SetOnPosition", new object[] {
					funcs.SubPartParam (line, 0, "body"),
					funcs.SubPartParam (line, 1, "0"),
					funcs.SubPartParam (line, 2, "center"),
					funcs.SubPartParamVector3 (line, 3),
					funcs.SubPartParamFloat (line, 6, "1"),
					funcs.SubPartParam (line, 7, string.Empty)
				}, typeof (MonoBehaviour));
				continue;
			}
			if (func == "movecam")
				continue;
			if (func == "endmovecam")
				continue;
			if (func == "pause") {
				// Time scale becomes 0.01 + param0/100, and the wait is param1 multiplied by that
				// scale. With the defaults (0 and 5), the scale is 0.01 and the wait is 0.05
				// scaled seconds, which is about 5 real seconds. Afterwards the scale is restored
				// to @params.game_speed, not to the value it had before.
				Time.timeScale = 0.01f + funcs.SubPartParamFloat (line, 0, "0") / 100;
				yield return new WaitForSeconds (funcs.SubPartParamFloat (line, 1, "5") * Time.timeScale);
				Time.timeScale = @params.game_speed;
				continue;
			}
			// Slowmo and vibration need battle.cam; if it is missing, the command is ignored.
			if (func == "slowmo") {
				if (RuntimeServices.ToBool (battle.cam))
					UnityScript.Lang.UnityRuntimeServices.Invoke (battle.cam, "Slowmo", new object[] {
						funcs.SubPartParamFloat (line, 0, "1")
					}, typeof (MonoBehaviour));
				continue;
			}
			if (func == "vibration") {
				if (RuntimeServices.ToBool (battle.cam))
					UnityScript.Lang.UnityRuntimeServices.Invoke (battle.cam, "Vibration", new object[] {
						funcs.SubPartParamFloat (line, 0, "3"),
						funcs.SubPartParamInt (line, 1, "3"),
						funcs.SubPartParamInt (line, 2, "0"),
						funcs.SubPartParamFloat (line, 3, "0,1")
					}, typeof (MonoBehaviour));
				continue;
			}
			// Sends the shake command with param 0 (default "1") to the flash side.
			if (func == "flashvibration") {
				flash.Send (@params.UR_SHAKE + ":" + funcs.SubPartParam (line, 0, "1"));
				continue;
			}
			// Logs the current managed heap size, without forcing a collection.
			if (func == "mm") {
				UnityEngine.Debug.Log ("GC = " + System.GC.GetTotalMemory (false));
				continue;
			}
			// Hands the original scenario name, an animation name (defaulting to the actor's
			// idle_name) and param 1 to the actor's actions.play, then waits on it. A truthy skip
			// drops the whole command.
			if (func == "play") {
				if (!RuntimeServices.ToBool (skip)) {
					object actor = GetReceiver (target);
					yield return UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (actor, "actions"), "play", new object[] {
						scenario_name,
						funcs.SubPartParam (line, 0, (string)RuntimeServices.Coerce (RuntimeServices.GetProperty (actor, "idle_name"), typeof (string))),
						funcs.SubPartParam (line, 1, "0")
					}, typeof (MonoBehaviour));
				}
				continue;
			}
			// Same as play, but calls play_part with three more parameters, all defaulting to "0".
			if (func == "playpart") {
				if (!RuntimeServices.ToBool (skip)) {
					object actor = GetReceiver (target);
					yield return UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (actor, "actions"), "play_part", new object[] {
						scenario_name,
						funcs.SubPartParam (line, 0, (string)RuntimeServices.Coerce (RuntimeServices.GetProperty (actor, "idle_name"), typeof (string))),
						funcs.SubPartParam (line, 1, "0"),
						funcs.SubPartParam (line, 2, "0"),
						funcs.SubPartParam (line, 3, "0")
					}, typeof (MonoBehaviour));
				}
				continue;
			}
			// Steps run only when additional animations are on and the receiver exists.
			if (func == "step") {
				if (@params.ADDITIONAL_ANIMATIONS) {
					object actor = GetReceiver (target);
					if (RuntimeServices.ToBool (actor))
						UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (actor, "actions"), "step", new object[] {
							funcs.SubPartParam (line, 0, "0"),
							funcs.SubPartParam (line, 1, "0"),
							funcs.SubPartParam (line, 2, "0"),
							funcs.SubPartParam (line, 3, "0")
						}, typeof (MonoBehaviour));
				}
				continue;
			}
			// Works out the reaction name from the reaction bitmask, with param 0 as the
			// direction, and then drives the opponent's response. All of the work is done only
			// when isOpponentReal is true.
			if (func == "react") {
				string react_name = GetReactionName ("react of " + scenario_name, reaction, funcs.SubPartParam (line, 0, string.Empty));
				funcs.PrintTemp ("REACT " + name + " " + react_name + " " + user_hp + " " + opponent_hp + " " + (gameObject == assets.enemy) + " " + dmgtype);
				if (isOpponentReal) {
					// Hides battle actions for damage or death reactions with a real damage type
					// (not "0", "1" or "256"), unless the call came from an AOE.
					if (react_name == "react_death" || react_name == "react_dmg")
						if (dmgtype != "0" && dmgtype != "1" && dmgtype != "256" && !RuntimeServices.ToBool (calledFromAOE)) {
							funcs.Print ("Display actions from React script!! BATTLE_ACTION = false " + dmgtype + " " + react_name + " " + scenario_name);
							RuntimeServices.SetProperty (gui.dialogs, "battle_action", false);
							funcs.Print ("*** gui.dialogs.battle_action = false 2");
						}
					// A death reaction with a special damage type is routed to a shared scenario.
					// For example, dmgtype "4" gives "global_react_death4", which
					// GetScenarioByName then reads from assets.scenarios_cache.
					if (react_name == "react_death" && dmgtype != "0" && dmgtype != "1")
						react_name = "global_" + react_name + dmgtype;
					// After the rename above, only plain react_death (damage type "0" or "1") and
					// crit variants such as "react_deathf" reach this block.
					if (react_name.Length >= 11 && react_name.Substring (0, 11) == "react_death") {
						object enemy_impl = UnityScript.Lang.UnityRuntimeServices.Invoke (GetReceiver ("enemy"), "GetComponent", new object[] {
							typeof (maneken_impl)
						}, typeof (MonoBehaviour));
						// An opponent with maneken_impl gets its death handled through ShowHP,
						// with msg id "-1". Otherwise, this object's own target runs "ondeath"
						// immediately.
						if (RuntimeServices.ToBool (enemy_impl)) {
							if (funcs.SubPartParam (line, 1, "0") == "1")
								yield return new WaitForSeconds (@params.SCENARIOS_REACTWAIT);
							@params.is_opponent_in_react_dmg_set ("REACT death", true);
							// The hp popup is started as a separate coroutine, so the script goes
							// on without waiting for it.
							StartCoroutine_Auto (ShowHP ("-1", maneken_impl.s_showhp_react_death, GetReceiver ("enemy"), @params.REACT_HEAL.ToString (), opponent_hp, 0, dmgtype, absorb));
						} else
							UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "scenarios"), "Play", new object[] {
								true,
								"ondeath",
								"0",
								"0",
								"0",
								"-1",
								"0",
								"0",
								false,
								false,
								false,
								true
							}, typeof (MonoBehaviour));
					}
					// When param 1 is "2", this waits for the opponent's reaction scenario to
					// finish. The hp values are swapped so the opponent sees its own hp as
					// user_hp.
					if (funcs.SubPartParam (line, 1, "0") == "2")
						yield return UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver ("enemy"), "scenarios"), "Play", new object[] {
							immediately,
							react_name,
							reaction,
							opponent_hp,
							"0",
							msg_id,
							dmgtype,
							absorb,
							false,
							skip,
							calledFromAOE,
							true
						}, typeof (MonoBehaviour));
					else {
						// An empty reaction name (no matching bit) starts nothing. When param 1 is
						// "1", the script then pauses for SCENARIOS_REACTWAIT.
						if (react_name.Length > 0)
							UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver ("enemy"), "scenarios"), "Play", new object[] {
								immediately,
								react_name,
								reaction,
								opponent_hp,
								"0",
								msg_id,
								dmgtype,
								absorb,
								false,
								skip,
								calledFromAOE,
								true
							}, typeof (MonoBehaviour));
						if (funcs.SubPartParam (line, 1, "0") == "1")
							yield return new WaitForSeconds (@params.SCENARIOS_REACTWAIT);
					}
					// Names like "react_dmgr" come from a crit with direction "r". In that case
					// the opponent's pet, found by the opponent's user_id, is told to walk after
					// 0.2 s.
					if (react_name == "react_dmgr" || react_name == "react_dmgl") {
						object pet = funcs.GetPetCharacterScript ((string)RuntimeServices.Coerce (RuntimeServices.GetProperty (GetReceiver ("enemy"), "user_id"), typeof (string)));
						if (RuntimeServices.ToBool (pet))
							UnityScript.Lang.UnityRuntimeServices.Invoke (pet, "WaitThenWalk", new object[] {
								0.2f
							}, typeof (MonoBehaviour));
					}
					// Battle actions are turned back on only on the enemy object, for
					// non-immediate plays, while the player is alive and no action-off or
					// load-character command is queued. Any queued "react" actions are then
					// deleted.
					if (gameObject == assets.enemy && !immediately && (bool)assets.player && !RuntimeServices.ToBool (RuntimeServices.GetProperty (assets.player.GetComponent ("character"), "dead")) && !RuntimeServices.ToBool (RuntimeServices.Invoke (flash.commands, "IsThereActionOff", new object[0])) && !RuntimeServices.ToBool (RuntimeServices.Invoke (flash.commands, "IsThereLoadChar", new object[0]))) {
						funcs.Print ("Display actions from React script!! BATTLE_ACTION = true");
						UnityScript.Lang.UnityRuntimeServices.Invoke (gui.dialogs, "SetBattleActionOn", new object[0], typeof (MonoBehaviour));
						RuntimeServices.SetProperty (gui.dialogs, "action_displayed_from_react", true);
						UnityScript.Lang.UnityRuntimeServices.Invoke (flash.commands, "DeleteActions", new object[] {
							"react"
						}, typeof (MonoBehaviour));
					}
					// This object's own hp popup waits 0.5 s, so it comes after the opponent's
					// reaction has started.
					if (user_hp != "0")
						StartCoroutine_Auto (ShowHP (msg_id, "react", GetReceiver ("this"), @params.REACT_HEAL.ToString (), user_hp, 0.5f, dmgtype, absorb));
				}
				continue;
			}
			// Shows the target's hp popup at once, using the raw reaction bitmask, and tells
			// flash.messages about msg_id with two 0.2 s values.
			if (func == "reactfx") {
				StartCoroutine_Auto (ShowHP (msg_id, "reactfx", GetReceiver (target), reaction, user_hp, 0, dmgtype, absorb));
				UnityScript.Lang.UnityRuntimeServices.Invoke (flash.messages, "DependedMSG", new object[] {
					msg_id,
					0.2f,
					0.2f
				}, typeof (MonoBehaviour));
			} else if (func == "updatehp") {
				// Sends the target's user_id and user_hp to the flash side, then syncs the damage
				// display.
				flash.Send (@params.UCB_UPDATE_STATS + ":" + RuntimeServices.GetProperty (GetReceiver (target), "user_id") + ":" + user_hp);
				UnityScript.Lang.UnityRuntimeServices.Invoke (gui.dialogs, "SyncDamage", new object[0], typeof (MonoBehaviour));
			} else if (func == "destroy") {
				// Destroys the first child of this object with the given name; the default is
				// "bones". If no child matches, nothing happens.
				Transform part = funcs.FindChildByName (transform, funcs.SubPartParam (line, 0, "bones"));
				if (part)
					Destroy (part.gameObject);
			} else if (func == "#maneken") {
				continue;
			} else if (func == "#ifreact") {
				// Direction "0" makes crits resolve to "react_dmgf"/"react_deathf". Params 0 to 5
				// stand for block, dodge, dmg, dmgf, death and deathf. A "0" in the slot of the
				// current reaction skips the block up to "ifreact#", and a reaction with no slot
				// never skips.
				string react_name = GetReactionName ("#ifreact", reaction, "0");
				if (funcs.SubPartParam (line, 0, "0") == "0" && react_name == "react_block")
					skip_ifreact = true;
				if (funcs.SubPartParam (line, 1, "0") == "0" && react_name == "react_dodge")
					skip_ifreact = true;
				if (funcs.SubPartParam (line, 2, "0") == "0" && react_name == "react_dmg")
					skip_ifreact = true;
				if (funcs.SubPartParam (line, 3, "0") == "0" && react_name == "react_dmgf")
					skip_ifreact = true;
				if (funcs.SubPartParam (line, 4, "0") == "0" && react_name == "react_death")
					skip_ifreact = true;
				if (funcs.SubPartParam (line, 5, "0") == "0" && react_name == "react_deathf")
					skip_ifreact = true;
			} else if (func == "#ifnotreact") {
				// The reverse of #ifreact: a non-"0" value in the slot of the current reaction
				// skips the block up to "ifnotreact#".
				string react_name = GetReactionName ("#ifnotreact", reaction, "0");
				if (funcs.SubPartParam (line, 0, "0") != "0" && react_name == "react_block")
					skip_ifnotreact = true;
				if (funcs.SubPartParam (line, 1, "0") != "0" && react_name == "react_dodge")
					skip_ifnotreact = true;
				if (funcs.SubPartParam (line, 2, "0") != "0" && react_name == "react_dmg")
					skip_ifnotreact = true;
				if (funcs.SubPartParam (line, 3, "0") != "0" && react_name == "react_dmgf")
					skip_ifnotreact = true;
				if (funcs.SubPartParam (line, 4, "0") != "0" && react_name == "react_death")
					skip_ifnotreact = true;
				if (funcs.SubPartParam (line, 5, "0") != "0" && react_name == "react_deathf")
					skip_ifnotreact = true;
			} else if (func == "#ifweapon") {
				// The weapon type is read from this object's character_animations, even when the
				// line has an enemy prefix. Param 0 covers both none and Hands; params 1 to 4
				// cover OneHanded, TwoHanded, Hammer and Glaive.
				AnimationTypes weapon = (AnimationTypes)RuntimeServices.GetProperty (GetComponent ("character_animations"), "last_loaded_type");
				if (funcs.SubPartParam (line, 0, "0") == "0" && weapon == AnimationTypes.none)
					skip_ifweapon = true;
				else if (funcs.SubPartParam (line, 0, "0") == "0" && weapon == AnimationTypes.Hands)
					skip_ifweapon = true;
				if (funcs.SubPartParam (line, 1, "0") == "0" && weapon == AnimationTypes.OneHanded)
					skip_ifweapon = true;
				if (funcs.SubPartParam (line, 2, "0") == "0" && weapon == AnimationTypes.TwoHanded)
					skip_ifweapon = true;
				if (funcs.SubPartParam (line, 3, "0") == "0" && weapon == AnimationTypes.Hammer)
					skip_ifweapon = true;
				if (funcs.SubPartParam (line, 4, "0") == "0" && weapon == AnimationTypes.Glaive)
					skip_ifweapon = true;
			} else if (func == "#ifnotweapon") {
				// The reverse of #ifweapon: a non-"0" slot for the loaded type skips the block up
				// to "ifnotweapon#".
				AnimationTypes weapon = (AnimationTypes)RuntimeServices.GetProperty (GetComponent ("character_animations"), "last_loaded_type");
				if (funcs.SubPartParam (line, 0, "0") != "0" && weapon == AnimationTypes.none)
					skip_ifnotweapon = true;
				else if (funcs.SubPartParam (line, 0, "0") != "0" && weapon == AnimationTypes.Hands)
					skip_ifnotweapon = true;
				if (funcs.SubPartParam (line, 1, "0") != "0" && weapon == AnimationTypes.OneHanded)
					skip_ifnotweapon = true;
				if (funcs.SubPartParam (line, 2, "0") != "0" && weapon == AnimationTypes.TwoHanded)
					skip_ifnotweapon = true;
				if (funcs.SubPartParam (line, 3, "0") != "0" && weapon == AnimationTypes.Hammer)
					skip_ifnotweapon = true;
				if (funcs.SubPartParam (line, 4, "0") != "0" && weapon == AnimationTypes.Glaive)
					skip_ifnotweapon = true;
			} else if (func == "#random") {
				// Param 0 is a percent chance, param 1 a group id, and param 2 set to "1" makes
				// the block depend on additional animations. Once a group id has been taken, later
				// #random lines with the same id are skipped, so at most one block per group runs.
				bool use_random = true;
				if (!@params.ADDITIONAL_ANIMATIONS && funcs.SubPartParam (line, 2, "0") == "1")
					use_random = false;
				for (int j = 0; j < random_used.length; j++)
					if (RuntimeServices.EqualityOperator (random_used [j], funcs.SubPartParam (line, 1, "0")))
						use_random = false;
				if (use_random) {
					// Range(0, 99) on integers gives 0 to 98. A chance of 50 therefore passes on
					// rolls 0 to 49, which is 50 out of 99, and 100 always passes. A failed roll
					// skips the block up to "random#". Group "0" is never recorded.
					int roll = UnityEngine.Random.Range (0, 99);
					if (roll < int.Parse (funcs.SubPartParam (line, 0, "0"))) {
						if (funcs.SubPartParam (line, 1, "0") != "0")
							random_used.Add (funcs.SubPartParam (line, 1, "0"));
					} else
						skip_random = true;
				} else
					skip_random = true;
			} else if (func == "break") {
				stop = true;
			} else if (func == "sound") {
				// Param 1 goes last in the Sound call; params 2 to 6 come first, with the attach
				// point defaulting to "bones".
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "effects"), "Sound", new object[] {
					funcs.SubPartParam (line, 0, string.Empty),
					funcs.SubPartParam (line, 2, "bones"),
					funcs.SubPartParam (line, 3, "0"),
					funcs.SubPartParam (line, 4, "0"),
					funcs.SubPartParam (line, 5, "0"),
					funcs.SubPartParam (line, 6, "0"),
					funcs.SubPartParam (line, 1, "0")
				}, typeof (MonoBehaviour));
			} else if (func == "fx") {
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "effects"), "fx", new object[] {
					funcs.SubPartParam (line, 0, "0"),
					funcs.SubPartParam (line, 1, "fx_default"),
					funcs.SubPartParam (line, 2, "bones"),
					funcs.SubPartParam (line, 3, "0"),
					funcs.SubPartParam (line, 4, "0")
				}, typeof (MonoBehaviour));
			} else if (func == "fxdestroy") {
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "effects"), "fxdestroy", new object[] {
					funcs.SubPartParam (line, 0, "fx_default"),
					funcs.SubPartParam (line, 1, "0")
				}, typeof (MonoBehaviour));
			} else if (func == "fxpos") {
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "effects"), "fxpos", new object[] {
					funcs.SubPartParam (line, 0, "0"),
					funcs.SubPartParam (line, 1, "0"),
					funcs.SubPartParam (line, 2, "bones"),
					funcs.SubPartParam (line, 3, "0"),
					funcs.SubPartParam (line, 4, "0"),
					funcs.SubPartParam (line, 5, string.Empty)
				}, typeof (MonoBehaviour));
			} else if (func == "fxrot") {
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "effects"), "fxrot", new object[] {
					funcs.SubPartParam (line, 0, "0"),
					funcs.SubPartParam (line, 1, "0"),
					funcs.SubPartParam (line, 2, "bones"),
					funcs.SubPartParam (line, 3, "0"),
					funcs.SubPartParam (line, 4, "0")
				}, typeof (MonoBehaviour));
			} else if (func == "fxtrail") {
				// Any value other than "1" turns the trail off.
				if (funcs.SubPartParam (line, 0, "0") == "1")
					weapon_trail = true;
				else
					weapon_trail = false;
			} else if (func == "light") {
				// Light changes need assets.scene_parameters. The duration defaults to 5 and the
				// delay to 0, and any param 0 other than "1" means off.
				if (RuntimeServices.ToBool (assets.scene_parameters)) {
					float light_time = funcs.StrToFloat (funcs.SubPartParam (line, 1, "5"));
					float light_delay = funcs.StrToFloat (funcs.SubPartParam (line, 2, "0"));
					if (funcs.SubPartParam (line, 0, "0") == "1")
						UnityScript.Lang.UnityRuntimeServices.Invoke (assets.scene_parameters, "MainLightOn", new object[] {
							light_time,
							light_delay
						}, typeof (MonoBehaviour));
					else
						UnityScript.Lang.UnityRuntimeServices.Invoke (assets.scene_parameters, "MainLightOff", new object[] {
							light_time,
							light_delay
						}, typeof (MonoBehaviour));
				}
			} else if (func == "fxberserk") {
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetReceiver (target), "effects"), "Berserk", new object[] {
					funcs.SubPartParam (line, 0, "0")
				}, typeof (MonoBehaviour));
			} else if (func == "size") {
				// Size, move and rotate are handed to the activity_* helpers with their raw string
				// parameters.
				activity_scale.Add (GetReceiver (target), funcs.SubPartParam (line, 0, "0"), funcs.SubPartParam (line, 1, "0"));
			} else if (func == "moveto") {
				activity_move_offset.Add (GetReceiver (target), funcs.SubPartParam (line, 0, "0"), funcs.SubPartParam (line, 1, "0"), funcs.SubPartParam (line, 2, "0"), funcs.SubPartParam (line, 3, "0"));
			} else if (func == "rotate") {
				activity_rotate.Add (GetReceiver (target), funcs.SubPartParam (line, 0, "0"), funcs.SubPartParam (line, 1, "0"), funcs.SubPartParam (line, 2, "0"), funcs.SubPartParam (line, 3, "0"));
			} else if (func == "hide") {
				UnityScript.Lang.UnityRuntimeServices.Invoke (GetReceiver (target), "HideAllChildAndDestroyAllEffects", new object[0], typeof (MonoBehaviour));
			}
		}
		// Turns battle actions back on, but only for the case where an outermost AOE magic
		// scenario hid them at the start and the owner is still alive.
		if (RuntimeServices.ToBool (top) && !RuntimeServices.ToBool (RuntimeServices.GetProperty (owner, "dead")) && actions_hidden && RuntimeServices.ToBool (calledFromAOE)) {
			funcs.PrintTemp ("AOE BUTTONS SHOW ");
			UnityScript.Lang.UnityRuntimeServices.Invoke (gui.dialogs, "SetBattleActionOn", new object[0], typeof (MonoBehaviour));
		}
		// A living owner holds this coroutine until its current animation is back to idle_name,
		// and then for 0.3 s more, so anything waiting on Play also waits for the return to idle.
		if (!RuntimeServices.ToBool (RuntimeServices.GetProperty (owner, "dead"))) {
			while (!RuntimeServices.EqualityOperator (RuntimeServices.GetProperty (RuntimeServices.GetProperty (owner, "actions"), "currentanimation"), RuntimeServices.GetProperty (owner, "idle_name")))
				yield return null;
			yield return new WaitForSeconds (0.3f);
		}
		// A dead owner whose script contained a play(death...) command is flagged godown.
		if (RuntimeServices.ToBool (RuntimeServices.GetProperty (owner, "dead")) && scenario.Contains ("play(death"))
			RuntimeServices.SetProperty (owner, "godown", true);
		// Only non-immediate plays clear the shared state, which leaves the state of an outer
		// scenario alone when an immediate play ends.
		if (!immediately) {
			playing = false;
			playing_name = string.Empty;
			current = string.Empty;
		}
		// Reset after every Play, including immediate and nested ones.
		weapon_trail = false;
	}
	
	[Boo.Lang.DuckTyped()]
	public object GetReceiver (string type)	{
		object receiver = GetComponent ("character");
		if (!RuntimeServices.ToBool (receiver))
			receiver = GetComponent ("character_pet");
		object opponent = default (object);
		if ((bool)assets.enemy && RuntimeServices.EqualityOperator (type, "enemy")) {
			if (this.gameObject == assets.player)
				opponent = assets.enemy.GetComponent ("character");
			if (this.gameObject == assets.enemy)
				opponent = assets.player.GetComponent ("character");
			receiver = opponent;
		}
		return receiver;
	}
	
	/// <summary>
	/// Turns the reaction bitmask into a reaction name, without checking the block bit. Checks run
	/// in this order: dodge, death, damage, heal. With the crit bit set, death and damage get the
	/// direction appended, and an empty or "0" direction counts as "f". For example, death and crit
	/// bits with direction "" give "react_deathf". No matching bit gives an empty string, and a
	/// non-numeric reaction makes int.Parse throw.
	/// </summary>
	public string GetReactionNameIgnoreBlock (string caller, string reaction, string direction)	{
		if (RuntimeServices.EqualityOperator (direction, string.Empty) || RuntimeServices.EqualityOperator (direction, "0"))
			direction = "f";
		string reactValue = null;
		if (((int.Parse (reaction) & @params.REACT_DODGE) != 0))
			reactValue = "react_dodge";
		else if (((int.Parse (reaction) & @params.REACT_DEATH) != 0))
			if (((int.Parse (reaction) & @params.REACT_CRIT) != 0))
				reactValue = RuntimeServices.op_Addition ("react_death", direction);
			else
				reactValue = "react_death";
		else if (((int.Parse (reaction) & @params.REACT_DMG) != 0))
			if (((int.Parse (reaction) & @params.REACT_CRIT) != 0))
				reactValue = RuntimeServices.op_Addition ("react_dmg", direction);
			else
				reactValue = "react_dmg";
		else if (((int.Parse (reaction) & @params.REACT_HEAL) != 0))
			reactValue = "react_heal";
		else
			reactValue = string.Empty;
		// Logs the caller, the object name, the inputs and the result, which helps trace which
		// command chose a reaction.
		funcs.Print (RuntimeServices.op_Addition (RuntimeServices.op_Addition (RuntimeServices.op_Addition (RuntimeServices.op_Addition (RuntimeServices.op_Addition (RuntimeServices.op_Addition (RuntimeServices.op_Addition (RuntimeServices.op_Addition (RuntimeServices.op_Addition ("GetReactionName ", caller), " "), name), " "), reaction), " "), direction), " -> "), reactValue));
		return reactValue;
	}
	
	/// <summary>
	/// The block bit takes priority over every other bit; without it, the result comes from
	/// GetReactionNameIgnoreBlock.
	/// </summary>
	public string GetReactionName (string caller, string reaction, string direction)	{
		string reactValue = null;
		if (((int.Parse (reaction) & @params.REACT_BLOCK) != 0))
			reactValue = "react_block";
		else
			reactValue = GetReactionNameIgnoreBlock (caller, reaction, direction);
		return reactValue;
	}
	
	/// <summary>
	/// Loads by model_original_id when the character flags local scenarios, otherwise by model_id,
	/// and finishes when the download coroutine does.
	/// </summary>
	public System.Collections.IEnumerator LoadScenariosFile ()	{
		object owner = GetComponent ("character");
		if (RuntimeServices.ToBool (RuntimeServices.GetProperty (owner, "model_id_local_scenarios")))
			yield return StartCoroutine_Auto (LoadScenariosFileInPath (RuntimeServices.GetProperty (owner, "model_original_id").ToString (), "characters"));
		else
			yield return StartCoroutine_Auto (LoadScenariosFileInPath (RuntimeServices.GetProperty (owner, "model_id").ToString (), "characters"));
	}
	
	public System.Collections.IEnumerator LoadScenariosFileInPath (string model_id, string path)	{
		// The file path is path/id/id.scenarios under @params.url_assets. For example, id "12"
		// with "characters" gives characters/12/12.scenarios.
		string url = @params.url_assets + path + "/" + model_id + "/" + model_id + ".scenarios";
		WWW request = new WWW (url);
		yield return request;
		// On error, the cache and file are left as they were and only an error is reported.
		if (request.error == null) {
			file = request.data;
			if (scenarios_cache == null)
				scenarios_cache = new System.Collections.SortedList ();
			// Builds name-to-text entries into the cache; each stage/name pair it reports arrives
			// through ManekenActionsAdd.
			assets.CreateScenariosCache (file, scenarios_cache, ManekenActionsAdd);
		} else
			funcs.Error ("Failed to load scenarios");
	}
	
	/// <summary>
	/// Callback for CreateScenariosCache; each call appends one two-element array.
	/// </summary>
	public void ManekenActionsAdd (object stage, object name)	{
		this.maneken_actions.Add (new object[] {
			stage,
			name
		});
	}
	
	/// <summary>
	/// Returns the command text, or null when the cache is missing or the name is not in it. Play
	/// relies on null to try its fallback names.
	/// </summary>
	public object GetScenarioByName (string name)	{
		System.Collections.SortedList cache_slot = this.scenarios_cache;
		// Names longer than 5 characters that start with "global" are looked up in the shared
		// assets.scenarios_cache; the length check keeps Substring(0, 6) in range.
		if ((name.Length > 5) && RuntimeServices.EqualityOperator (name.Substring (0, 6), "global"))
			cache_slot = assets.scenarios_cache;
		object scenario_text = default (object);
		if ((cache_slot != null) && cache_slot.ContainsKey (name))
			scenario_text = cache_slot [name];
		return scenario_text;
	}
	
	/// <summary>
	/// Coroutine that shows a hit-point change on receiver and reports it. After an optional delay
	/// it notifies the flash side, plays the sound effect for the reaction, writes the formatted hp
	/// on that effect's sfx_react component, and sends the raw hp as a stats update.
	/// </summary>
	public System.Collections.IEnumerator ShowHP (string msg_id, string caller, object receiver, string reaction, string hp, float delay, string dmgtype, string absorb)	{
		funcs.PrintForce ("SHOWHP[" + caller + "] " + receiver + " " + reaction + " " + hp + " " + delay + " " + dmgtype + " " + absorb + " " + (gameObject == assets.enemy) + " " + (gameObject == assets.player));
		// Triggers BerserkScenario on the effects of the receiver's own opponent before any delay.
		UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (RuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "scenarios"), "GetReceiver", new object[] {
			"enemy"
		}), "effects"), "BerserkScenario", new object[0], typeof (MonoBehaviour));
		// The undecorated hp value is kept for the stats message, because hp is changed for
		// display below.
		string stats_hp = hp;
		if (delay != 0f)
			yield return new WaitForSeconds (delay);
		// The char-hp caller marks the message as finished; every other caller reports it as a
		// react.
		if (caller != maneken_impl.s_showhp_char_hp)
			@params.SendToFlashProcessReact (msg_id);
		else
			@params.SendToFlashProcessFinish (msg_id);
		string react_scenario = GetReactionName ("ShowHP", reaction, "0");
		funcs.PrintForce ("reactscenario = " + react_scenario);
		// Marks the opponent as being in a damage reaction when the receiver is the enemy object,
		// the reaction starts with "react_dmg" and the caller is not the char-hp path.
		if ((bool)assets.enemy && RuntimeServices.EqualityOperator (RuntimeServices.GetProperty (receiver, "gameObject"), assets.enemy.gameObject) && maneken_impl.s_showhp_char_hp != caller && !(react_scenario.Length < 9) && react_scenario.Substring (0, 9) == "react_dmg")
			@params.is_opponent_in_react_dmg_set ("ShowHP dmg", true);
		if (RuntimeServices.ToBool (receiver)) {
			if (react_scenario == "react_block")
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
					"sfx_react_block"
				}, typeof (MonoBehaviour));
			if (react_scenario == "react_dodge")
				UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
					"sfx_react_dodge"
				}, typeof (MonoBehaviour));
			string sfx_name = "sfx_react_dmg";
			// ":" is treated as no absorb.
			if (absorb == ":")
				absorb = "0";
			// Absorb forces the plain damage reaction and the absorb sound. For example, hp "-30"
			// with absorb "10" shows "-30(10)", while hp "0" with absorb "10" shows "10" and later
			// "+10".
			if (absorb != "0") {
				react_scenario = "react_dmg";
				sfx_name = "sfx_react_abs";
				if (hp != "0")
					hp = hp + "(" + absorb + ")";
				else
					hp = absorb;
			}
			// Special damage types pick a typed sound, for example "sfx_react_abs4". Plain damage
			// and death reactions fall back to "sfx_react_dmg" for types "0" and "1".
			if (dmgtype != "0" && dmgtype != "1")
				sfx_name = sfx_name + dmgtype;
			if (hp != "0") {
				object sfx = null;
				// Values without a minus sign get a "+" prefix.
				if (!hp.Contains ("-"))
					hp = "+" + hp;
				if (react_scenario == "react_dmg" || react_scenario == "react_death")
					if (dmgtype == "0" || dmgtype == "1")
						sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
							"sfx_react_dmg"
						}, typeof (MonoBehaviour));
					else
						sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
							sfx_name
						}, typeof (MonoBehaviour));
				if (react_scenario == "react_dmgf" || react_scenario == "react_deathf")
					sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
						"sfx_react_dmgf"
					}, typeof (MonoBehaviour));
				if (react_scenario == "react_heal")
					if (hp.Contains ("-"))
						sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
							"sfx_react_dmg"
						}, typeof (MonoBehaviour));
					else
						sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
							"sfx_react_hp"
						}, typeof (MonoBehaviour));
				// A block shows its number through ShowHpWithDelay after 0.5 s. sfx stays null on
				// this path, so no text is written here.
				if (react_scenario == "react_block")
					StartCoroutine_Auto (ShowHpWithDelay (0.5f, hp, receiver, reaction));
				if (RuntimeServices.ToBool (sfx))
					RuntimeServices.SetProperty (RuntimeServices.Invoke (sfx, "GetComponent", new object[] {
						"sfx_react"
					}), "text", hp);
			}
		}
		// For the player, the battle screen effects refresh 0.1 s later, which needs a GameObject
		// named "battle" to exist.
		if (RuntimeServices.EqualityOperator (RuntimeServices.GetProperty (receiver, "gameObject"), assets.player)) {
			GameObject battle_object = GameObject.Find ("battle");
			yield return new WaitForSeconds (0.1f);
			UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (battle_object.GetComponent ("battle"), "fx"), "UpdateScreen", new object[0], typeof (MonoBehaviour));
		}
		// Sends stats_hp, not the decorated text, and syncs damage only when this object is the
		// enemy.
		flash.Send (@params.UCB_UPDATE_STATS + ":" + RuntimeServices.GetProperty (receiver, "user_id") + ":" + stats_hp);
		if (gameObject == assets.enemy)
			UnityScript.Lang.UnityRuntimeServices.Invoke (gui.dialogs, "SyncDamage", new object[0], typeof (MonoBehaviour));
	}
	
	/// <summary>
	/// Delayed popup used for blocks. A negative value shows the damage sound, crit or not
	/// according to the reaction bits; any other value shows the heal sound, and the hp text is
	/// written onto it.
	/// </summary>
	public System.Collections.IEnumerator ShowHpWithDelay (float delay, string hp, object receiver, string reaction)	{
		if (delay != 0f)
			yield return new WaitForSeconds (delay);
		object sfx;
		if (hp.Contains ("-"))
			sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
				(int.Parse (reaction) & @params.REACT_CRIT) == 0 ? "sfx_react_dmg" : "sfx_react_dmgf"
			}, typeof (MonoBehaviour));
		else
			sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (receiver, "effects"), "sfx", new object[] {
				"sfx_react_hp"
			}, typeof (MonoBehaviour));
		if (RuntimeServices.ToBool (sfx))
			RuntimeServices.SetProperty (RuntimeServices.Invoke (sfx, "GetComponent", new object[] {
				"sfx_react"
			}), "text", hp);
	}
	
	[Boo.Lang.DuckTyped()]
	public object ShowBaf (string type, string value, object bafs, object deviated)	{
		string sfx_id = RuntimeServices.op_Addition ("sfx_react_buf_", type);
		object sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (RuntimeServices.GetProperty (GetComponent ("character"), "effects"), "sfx", new object[] {
		sfx_id
		}, typeof (MonoBehaviour));
		if (RuntimeServices.ToBool (sfx)) {
			object baf_sfx = UnityScript.Lang.UnityRuntimeServices.Invoke (sfx, "GetComponent", new object[] {
			"sfx_react"
			}, typeof (MonoBehaviour));
			RuntimeServices.SetProperty (baf_sfx, "text", value);
			if (RuntimeServices.ToBool ((RuntimeServices.Invoke (sfx, "GetComponent", new object[] {
			"asset_billboard"
			}))) && RuntimeServices.ToBool ((RuntimeServices.Invoke (RuntimeServices.GetProperty (sfx, "name"), "StartsWith", new object[] {
			"sfx_react"
			})))) {
				// A deviated buff starts translating at the angle from bafs, but only if
				// translation was not already on, so the angle is set once.
				if ((RuntimeServices.EqualityOperator (RuntimeServices.GetProperty (baf_sfx, "do_translate"), false)) && RuntimeServices.ToBool (deviated)) {
					RuntimeServices.SetProperty (baf_sfx, "do_translate", true);
					UnityScript.Lang.UnityRuntimeServices.Invoke (baf_sfx, "SetDeviationAngle", new object[] {
					RuntimeServices.Invoke (bafs, "GetDeviationAngle", new object[0])
					}, typeof (MonoBehaviour));
				}
				return baf_sfx;
			}
		}
		return null;
	}
	
	[Boo.Lang.DuckTyped()]
	public object CanShowBaf (string type, string value, object bafs, object deviated)	{
		string sfx_id = RuntimeServices.op_Addition ("sfx_react_buf_", type);
		return RuntimeServices.Invoke (RuntimeServices.GetProperty (GetComponent ("character"), "effects"), "has_sfx", new object[] {
		sfx_id
		});
	}
	
	public void Main ()	{
	}
	
}
