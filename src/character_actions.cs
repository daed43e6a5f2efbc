/*
 * Drives a character's legacy Unity Animation. It keeps the character returning to its idle loop,
 * sometimes plays a secondary idle, and offers coroutines for one-shot clips, clip sections and
 * stepping around an arena centre. Start must run first: it picks the Animation source and caches
 * the sibling component whose state (dead, idle names, hided, user_id) is read and written by
 * reflection. Other scripts are called by method name and argument count, and a returned
 * IEnumerator is started as a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

[System.Serializable]
public class character_actions : MonoBehaviour {
	public string currentanimation = "idle";
	public object animator;
	public bool dont_idle = false;
	private float idletimer = 0;
	private float idletimer_range = 0;
	private object component_character_cache;
	
	public void Start () {
		// The animator is either this GameObject or its "bones" child; AnimatorAnimation resolves
		// both shapes to an Animation.
		if (GetComponent<Animation>()) animator = gameObject;
		else animator = transform.Find("bones");
		Component cache = GetComponent("character");
		// Falls back to character_pet; every later GetCacheValue and SetCacheValue call works on
		// this cached object.
		if (!cache) cache = GetComponent("character_pet");
		component_character_cache = cache;
		idle();
	}
	
	public void Update () {
		Animation anim = AnimatorAnimation();
		if (!anim) return;
		// IsSet reads a boxed bool by its value, so a dead member holding false still lets this
		// logic run.
		if (!IsSet(GetCacheValue("dead"))) {
			if (currentanimation == "death") idle();
			if (currentanimation != GetCacheValue("idle_name") as string && currentanimation != "step") {
				AnimationState state = anim[currentanimation];
				// The comparison is in real seconds, so idle starts 0.3 s before a one-shot clip
				// ends. For example, with length 2 and speed 2, idle starts once time reaches 1.4.
				if (state.time / state.speed >= state.length / state.speed - 0.3f) idle();
			} else if (anim[GetCacheValue("idle2_name") as string]) {
				// The integer overload of Random.Range gives 5 to 14 seconds. Resetting the range
				// to 0 below makes the next wait a fresh roll.
				if (idletimer_range == 0f) idletimer_range = Random.Range(5, 15);
				idletimer += Time.deltaTime;
				if (idletimer > idletimer_range) {
					idletimer = 0;
					idletimer_range = 0;
					StartCoroutine(idle2());
				}
			}
			// Catches any clip that stopped without triggering the checks above.
			if (!anim.isPlaying) idle();
		}
	}
	
	public void idle () {
		if (dont_idle) return;
		Animation anim = AnimatorAnimation();
		string idle_name = GetCacheValue("idle_name") as string;
		// With no idle clip, the current animation is left as it is.
		if (!anim[idle_name]) {
			return;
		}
		currentanimation = idle_name;
		anim.CrossFade(idle_name);
		anim.wrapMode = WrapMode.Loop;
	}
	
	public bool do_idle () {
		Component cache = component_character_cache as Component;
		if (!cache) {
			return true;
		}
		// This is true only when hided holds a boolean false; a missing member yields null and so
		// false.
		return object.Equals(GetCacheValue("hided"), false);
	}
	
	public IEnumerator idle2 () {
		string idle_name = GetCacheValue("idle_name") as string;
		string idle2_name = GetCacheValue("idle2_name") as string;
		Animation anim = AnimatorAnimation();
		if (currentanimation == idle_name && anim[idle2_name]) {
			// Waits out the rest of the current idle cycle so the switch lands on a loop boundary.
			yield return new WaitForSeconds(anim[idle_name].length - anim[idle_name].time);
			string animation_name = idle2_name;
			string scenario_name = "onidle";
			// When an idle3 clip exists, it is chosen half the time, along with its own scenario.
			if (anim["idle3"] && Random.value > 0.5f) {
				animation_name = "idle3";
				scenario_name = "onidle3";
			}
			// Checked again after the wait, because play or step may have changed the animation
			// meanwhile.
			if (currentanimation == idle_name && do_idle()) {
				anim.CrossFade(animation_name, 0.5f);
				// InvokeScript picks the first public Play that takes exactly these 13 arguments.
				InvokeScript(GetComponent("character_scenarios"), "Play", false, scenario_name, "0", "0", "0", "-1", "0", "0", false, false, false, true);
			}
			// Waits until 0.5 s before the secondary idle ends, matching its 0.5 s crossfade.
			yield return new WaitForSeconds(anim[animation_name].length - 0.5f);
			if (currentanimation == idle_name && do_idle()) idle();
		}
	}
	
	public IEnumerator play (string calledFrom, string animationname, string waittime) {
		Animation anim = AnimatorAnimation();
		// A missing clip whose name has at least five characters falls back to a generic clip by
		// prefix. For example, "attack_big" becomes "attack".
		if (!anim[animationname] && animationname.Length > 4) {
			if (animationname.Substring(0, 5) == "magic") animationname = "magic";
			else if (animationname.Substring(0, 5) == "attac") animationname = "attack";
			else if (animationname.Substring(0, 5) == "death") animationname = "death";
			else if (animationname.Substring(0, 5) == "damag") animationname = "damage";
		}
		if (anim[animationname]) {
			funcs.PrintDetailed("\tPlay anim " + gameObject.name + " NAME " + animationname + " FROM " + calledFrom);
			currentanimation = animationname;
			anim.wrapMode = WrapMode.Once;
			// Playing idle and then the clip restarts a clip that is already playing, instead of
			// crossfading into itself.
			if (anim.IsPlaying(animationname)) {
				anim.Play(GetCacheValue("idle_name") as string);
				anim.Play(animationname);
			} else anim.CrossFade(animationname, 0.3f, PlayMode.StopAll);
			if (waittime != "0") {
				// waittime is a percentage of the clip length: a 2 s clip with "50" waits 1 s.
				// int.Parse throws on non-integer text.
				float wait = (anim[animationname].length / 100) * int.Parse(waittime);
				yield return new WaitForSeconds(wait);
				funcs.PrintDetailed("\tAnimation of " + gameObject.name + " named " + animationname + " wait ended (" + wait + ")");
			}
			// The else binds to the inner if. Death clips set dead to true, other names of five or
			// more characters set it to false, and shorter names leave it unchanged.
			if (animationname.Length > 4) if (animationname.Substring(0, 5) == "death") SetCacheValue("dead", true);
			else SetCacheValue("dead", false);
		}
	}
	
	public IEnumerator play_part (string calledFrom, string animationname, string speed, string start, string end) {
		Animation anim = AnimatorAnimation();
		AnimationState play_animation_state = anim[animationname];
		int play_animation_start = int.Parse(start);
		int play_animation_end = int.Parse(end);
		// The returned name is then looked up in anim, so a clip of that name must exist there.
		string play_animation_name_unique = activity_play_part.ClipNameFromCache(animator, play_animation_state.clip, play_animation_start, play_animation_end);
		AnimationState play_animation_name_unique_props = anim[play_animation_name_unique];
		play_animation_name_unique_props.speed = funcs.StrToFloat(speed);
		funcs.PrintDetailed("\tPlay animation of " + gameObject.name + " named " + play_animation_name_unique);
		currentanimation = play_animation_name_unique;
		anim.wrapMode = WrapMode.Once;
		anim.CrossFade(play_animation_name_unique, 0.3f, PlayMode.StopAll);
		// Waits until 0.3 s of real time before the end. For example, length 2.3 at speed 2 waits
		// 1 s.
		yield return new WaitForSeconds((play_animation_name_unique_props.length - 0.3f) / play_animation_name_unique_props.speed);
	}
	
	public void sound (string parameters) {
		print(parameters);
	}
	
	public IEnumerator step (string direction, string rotate_direction, string animate, string stepspeed) {
		Animation anim = AnimatorAnimation();
		// Each step travels 30 degrees around arena_center about the world Y axis; a
		// rotate_direction of "-1" makes it -30.
		float angle = 30;
		float move_speed = 2;
		// Travel speed defaults to the step clip's length divided by 1.15; any stepspeed other
		// than "0" overrides it.
		if (anim["step"]) move_speed = anim["step"].length / 1.15f;
		if (stepspeed != "0") move_speed = funcs.StrToFloat(stepspeed);
		if (rotate_direction == "-1") angle *= -1;
		if (animate == "1" && anim["step"]) {
			if (direction == "1") anim["step"].speed = 1.0f;
			else anim["step"].speed = 1.0f * -1;
			currentanimation = "step";
			anim["step"].time = 0;
			anim["step"].wrapMode = WrapMode.Loop;
			anim.CrossFade("step");
		}
		GameObject arena_center = GameObject.Find("arena_center");
		GameObject move_helper = new GameObject("helper");
		GameObject move_target = new GameObject("target");
		move_target.transform.position = transform.position;
		// The target is fixed once here and is not recomputed while moving.
		move_target.transform.RotateAround(arena_center.transform.position, new Vector3(0, 1, 0), angle);
		object pet = funcs.GetPetCharacterScript(GetCacheValue("user_id") as string);
		// The pet is only called when the pet lookup returns something IsSet accepts.
		if (IsSet(pet)) InvokeScript(pet, "WaitThenWalk", 0.25f);
		// Each frame, the helper faces the target and advances move_speed units per second until
		// the character is within 0.1 units of it.
		while (Vector3.Distance(transform.position, move_target.transform.position) > 0.1f) {
			move_helper.transform.position = transform.position;
			move_helper.transform.LookAt(move_target.transform.position);
			move_helper.transform.Translate(0, 0, Time.deltaTime * move_speed);
			transform.position = move_helper.transform.position;
			// Turns to face the centre, then zeroes the quaternion's z and x components to remove
			// roll and pitch.
			transform.LookAt(arena_center.transform.position, new Vector3(0, 1, 0));
			Quaternion rotation = transform.rotation;
			rotation.z = 0;
			transform.rotation = rotation;
			rotation = transform.rotation;
			rotation.x = 0;
			transform.rotation = rotation;
			yield return null;
		}
		// Snaps onto the target so the 0.1 tolerance leaves no drift between steps.
		transform.position = move_target.transform.position;
		if (animate == "1" && anim["step"]) idle();
		Destroy(move_helper);
		Destroy(move_target);
		yield break;
	}
	
	private Animation AnimatorAnimation () {
		GameObject animator_object = animator as GameObject;
		if (animator_object != null) return animator_object.GetComponent<Animation>();
		Component animator_component = animator as Component;
		if (animator_component != null) return animator_component.GetComponent<Animation>();
		return null;
	}
	
	private object GetCacheValue (string name) {
		object owner = component_character_cache;
		// Properties are tried before public fields; if neither exists, the result is null.
		PropertyInfo property = owner.GetType().GetProperty(name);
		if (property != null) return property.GetValue(owner, null);
		FieldInfo field = owner.GetType().GetField(name);
		if (field != null) return field.GetValue(owner);
		return null;
	}
	
	private void SetCacheValue (string name, object value) {
		object owner = component_character_cache;
		PropertyInfo property = owner.GetType().GetProperty(name);
		if (property != null) {
			property.SetValue(owner, value, null);
			return;
		}
		FieldInfo field = owner.GetType().GetField(name);
		// A name with no matching property or field is ignored silently.
		if (field != null) field.SetValue(owner, value);
	}
	
	private static bool IsSet (object value) {
		UnityEngine.Object unity_object = value as UnityEngine.Object;
		// Unity objects go through their own bool conversion, so destroyed objects count as unset.
		if (unity_object != null) return unity_object;
		if (value is bool) return (bool) value;
		return value != null;
	}
	
	private static void InvokeScript (object target, string method_name, params object[] args) {
		foreach (MethodInfo method in target.GetType().GetMethods()) {
			// Only the name and parameter count are matched, not the parameter types; the first
			// match is invoked and the loop ends.
			if (method.Name != method_name || method.GetParameters().Length != args.Length) continue;
			object result = method.Invoke(target, args);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (routine != null && behaviour != null) behaviour.StartCoroutine(routine);
			return;
		}
	}
}
