/*
 * Plays a part of an animation clip by sampling it by hand each frame instead of letting the
 * animation system run it. start_time and end_time are fractions of the clip length, and speed
 * scales how fast sampling time advances. Start stops the animator's animation, poses the object
 * at the start point and marks any character_actions component as busy. Update steps forward until
 * the end point, clears that mark and destroys the component.
 */
using System;
using UnityEngine;

using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class activity_sample_animation : MonoBehaviour{
  public float start_time;
  public float end_time;
  public float speed;
  public string animation_name;
  public object animator;
  /* animation clip state */
  private AnimationState clip_state;
  private float time;
  private float clip_length;

  public static void Add(GameObject obj , float speed , float start , float end , object animator , string animationname ) {
    var component = (activity_sample_animation)(obj.AddComponent(typeof(activity_sample_animation)));
    component.start_time = start;
    component.end_time = end;
    component.speed = speed;
    component.animation_name = animationname;
    component.animator = animator;
  }

	public void Start() {
		clip_state = RuntimeServices.GetSlice(animator, "animation", new object[] {animation_name}) as AnimationState;

		UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(animator, "animation"), "Stop", new object[0], typeof(MonoBehaviour));
		clip_length = clip_state.clip.length;
		clip_state.wrapMode = WrapMode.Once;
		// Converts the fraction to seconds: a 2 s clip with start 0.25 begins at 0.5 s.
		time = start_time*clip_length;
		gameObject.SampleAnimation(clip_state.clip, time);

		var char_ = GetComponent(typeof(character_actions)) as character_actions;
		if (char_) {
			char_.currentanimation = animation_name;
			// Set here and cleared in Update when the end is reached, so the character is not
			// switched to idle while the clip is sampled.
			char_.dont_idle = true;
		}
	}

	public void Update() {
		var end_ = end_time*clip_length;
		// Once sampling has passed the end point, later frames do nothing.
		if (time > end_) return;

		var dt = Time.deltaTime * speed;
		var new_time = dt + time;

		var stop = false;
		// The last step is clamped to the end, so the final pose is exactly the end frame before
		// the component removes itself.
		if (new_time > end_) {
			stop = true;
			new_time = end_;
		}

		gameObject.SampleAnimation(clip_state.clip, new_time);
		time = new_time;
		if (stop == true) {
			var char_ = GetComponent(typeof(character_actions)) as character_actions;
			if (char_)
				char_.dont_idle = false;
			DestroyObject(this);
		}
	}
}
