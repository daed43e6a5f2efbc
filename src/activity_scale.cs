/*
 * Scales a character toward a target size at a constant rate over a given time through its
 * character_body, then removes itself. Add attaches it with size and time; Start derives the rate;
 * Update steps the size each frame.
 */
using System;
using UnityEngine;

[Serializable]
public class activity_scale : MonoBehaviour{
  public float time;
  public float size;
  private float speed;
  private character_body body;

	public static void Add(object obj , string sizeString , string timeString ) {
    var target_size = funcs.StrToFloat(sizeString);
    var seconds = funcs.StrToFloat(timeString);
    var component = UnityScript.Lang.UnityRuntimeServices.Invoke(Boo.Lang.Runtime.RuntimeServices.GetProperty(obj, "gameObject"), 
      "AddComponent", 
      new object[] {typeof(activity_scale)}, typeof(MonoBehaviour)) as activity_scale;
    component.size = target_size;
    component.time = seconds;
  }

	/* on a GameObject */
  public void Start() {
		body = GetComponent(typeof(character_body)) as character_body;
		// Rate is distance to target over time, e.g. localScale.x 2, SizeInitX 1, size 1, time 0.5
		// gives speed 2 per second.
		speed = Mathf.Abs((transform.localScale.x / body.SizeInitX()) - size) / time;
  }

	public void Update() {
		var dt = Time.deltaTime * speed;
		var size_x = body.SizeX();
		var new_size = 0f;
		var done = false;
		// Both branches clamp to the target so it is never overshot; an exact match finishes at
		// once.
		if (size_x < size) {
			new_size = size_x + dt;
			if (new_size >= size) {
				new_size = size;
				done = true;
			}
		} else if (size_x > size)  {
			new_size = size_x - dt;
			if (new_size <= size) {
				new_size = size;
				done = true;
			}
		} else {
			new_size = size;
			done = true;
		}

		body.DoScale(new_size);

		if (done) DestroyObject(this);		
  }
}
