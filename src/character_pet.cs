/*
 * Makes a pet follow its owning character. Init adds the pet's components and loads their content,
 * Spawn creates an empty target object parented to the character, and SetOffset places that target
 * at a local offset from the character. Walk coroutines then move the pet to the target and switch
 * it to idle. Spawn must run before SetOffset or Walk, since only Spawn creates target_transform.
 * DestroyPet plays the hide scenario before removing the pet.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Pet character.
/// </summary>


[Serializable]
public class character_pet : MonoBehaviour
{
	public string user_id;
	public string model_id;
	public GameObject character;
	public string loadparameters;
	public object parameters;
	public object body;
	public object actions;
	public object effects;
	public object scenarios;
	/// <summary>
	/// Units per second the pet moves forward while walking; at 1, a 3-unit gap takes about 3
	/// seconds.
	/// </summary>
	public float walk_speed = 1;
	
	private GameObject target;
	private Transform target_transform;
	private bool dead;
	private bool hided;
	/// <summary>
	/// Set for the whole of a walk, including its initial wait, so that any further Walk call
	/// returns at once.
	/// </summary>
	private bool walking;
	private bool display_helm;
	public string idle_name = "idle";
	public string idle2_name = "idle2";
	public float offset_x = 0;
	public float offset_y = 0;
	public float offset_z = 0;
	
	/// <summary>
	/// Calls a method by name through the UnityScript runtime, so the components added by name can
	/// be used without a compile-time type.
	/// </summary>
	private static object Call(object target, string method, params object[] args)
	{
		return UnityScript.Lang.UnityRuntimeServices.Invoke(target, method, args, typeof(MonoBehaviour));
	}
	
	/// <summary>
	/// Reads a property by name through the Boo runtime; Init chains two of these calls to reach
	/// TranslateAtScene.x, y and z.
	/// </summary>
	private static object Prop(object target, string name)
	{
		return Boo.Lang.Runtime.RuntimeServices.GetProperty(target, name);
	}
	
	public IEnumerator Init ()
	{
		// Parks the pet far below the scene while its content loads.
		transform.position = new Vector3(0, -1000, 0);
		
		// PARAMETERS
		parameters = GetComponent("character_parameters");

		// ACTIONS
		actions = gameObject.AddComponent("character_actions");
		
		// EFFECTS
		effects = gameObject.AddComponent("character_effects");
		yield return Call(effects, "LoadLocalEffectsInPath", model_id, "characters");
		yield return Call(effects, "LoadLocalSoundsInPath", model_id, "characters");
		
		// SCENARIOS
		scenarios = gameObject.AddComponent("character_scenarios");
		yield return Call(scenarios, "LoadScenariosFileInPath", model_id, "characters");
		
		// BODY
		body = gameObject.AddComponent("character_body");
		
		// PARAMETERS
		offset_x = System.Convert.ToSingle(Prop(Prop(parameters, "TranslateAtScene"), "x"));
		// These scene offsets stay in force only until SetOffset gets a non-empty string for the
		// same axis.
		offset_y = System.Convert.ToSingle(Prop(Prop(parameters, "TranslateAtScene"), "y"));
		offset_z = System.Convert.ToSingle(Prop(Prop(parameters, "TranslateAtScene"), "z"));
	}
	
	public void SetOffset(object x, object y, object z)
	{
		// A null or empty string keeps the current offset, so SetOffset(null, "0", null) changes
		// only y.
		if(x != null && ((string) x).Length > 0) offset_x = funcs.StrToFloat((string) x);
		if(y != null && ((string) y).Length > 0) offset_y = funcs.StrToFloat((string) y);
		if(z != null && ((string) z).Length > 0) offset_z = funcs.StrToFloat((string) z);
		
		// Resetting the target to the character's pose first keeps offsets from adding up over
		// repeated calls.
		target_transform.position = character.transform.position;
		target_transform.eulerAngles = character.transform.eulerAngles;
		target_transform.parent = character.transform;

		if(GameObject.Find("inventory"))
		{
			target_transform.Translate(offset_x, offset_y, offset_z);
		}
		else
		{
			// Outside the inventory, the player's pet is mirrored on x: an offset_x of 1.2 becomes
			// -1.2.
			if(character == assets.player)
			{
				target_transform.Translate(offset_x * -1, offset_y, offset_z);
			}
			else
			{
				target_transform.Translate(offset_x, offset_y, offset_z);
			}
		}
		
		StartCoroutine(Walk());
	}
	
	public void Spawn ()
	{
		target = new GameObject(gameObject.name + "_pet");
		target_transform = target.transform;
		
		target_transform.position = character.transform.position;
		target_transform.eulerAngles = character.transform.eulerAngles;
		target_transform.parent = character.transform;
		
		// SetOffset already starts a Walk; the later starts find the pet walking, and that walk
		// follows the target wherever the last offset put it.
		SetOffset("1.2", "0", "0.6");
		
		transform.position = character.transform.position;
		transform.eulerAngles = character.transform.eulerAngles;
		
		if(GameObject.Find("inventory"))
		{
			// In the inventory, this second offset replaces the first one.
			SetOffset("-1", "0", "-1");
		}
		else
		{
			// Otherwise the pet starts 5 units behind the character and walks up to the target.
			transform.Translate(0, 0, -5);
		}
		
		StartCoroutine(Walk());
	}
	
	public void PetStartPos (float x, float y, float z)
	{
		transform.Translate(x, y, z);
	}
	
	public IEnumerator Walk ()
	{
		yield return StartCoroutine(WaitThenWalk(0.1f));
	}
	
	public IEnumerator WaitThenWalk (float wait)
	{
		// With no Animation component, the pet does not walk at all.
		if(animation && !walking)
		{
			walking = true;
			yield return new WaitForSeconds(wait);
		
			// Without a walk clip, the pet jumps straight to the target.
			if(!animation["walk"])
			{
				funcs.Print("PET WALK 1");
				transform.LookAt(target_transform);
				transform.position = target_transform.position;
			}
			else
			{
				funcs.Print("PET WALK 2");
			
				// The target is read again every frame, so the pet keeps following a moving
				// character until it is within 0.1 units.
				while(Vector3.Distance(transform.position, target_transform.position) > 0.1f)
				{
					transform.LookAt(target_transform);
					transform.Translate(0, 0, Time.deltaTime * walk_speed);
				
					if(animation["walk"]) animation.Play("walk");
				
					yield return null;
				}
			
				funcs.Print("PET WALK 3");
			}
		
			Call(actions, "idle");
		
			// Ends the walk facing the same way as the target, and so as the character.
			transform.eulerAngles = target_transform.eulerAngles;
			walking = false;
		}
	}
	
	public IEnumerator DestroyPet ()
	{
		funcs.Print("PET.Destroy");
		
		yield return Call(scenarios, "Play", false, "onhide", "0", "0", "0", "-1", "0", "0", false, false, false, true);

		Destroy(gameObject);
	}
	
	public void Main () {}
}
