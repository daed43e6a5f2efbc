/*
 * Moves a GameObject by a fixed offset at constant velocity over a set time, then removes itself.
 * Add attaches the component to obj's gameObject and fills offset and time before Start runs;
 * Start turns them into a per-second speed, and Update translates each frame.
 */
using System;
using UnityEngine;

using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class activity_move_offset : MonoBehaviour{
  public float time;
  public Vector3 offset;
  private Vector3 speed;
	private float move_time;

	public static void Add(object obj , string offset_x , string offset_y , string offset_z , string timeString ) {
    var x = funcs.StrToFloat(offset_x);
    var y = funcs.StrToFloat(offset_y);
    var z = funcs.StrToFloat(offset_z);
    var seconds = funcs.StrToFloat(timeString);
    var component = UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(obj, "gameObject"), 
      "AddComponent", 
      new object[] {typeof(activity_move_offset)}, typeof(MonoBehaviour)) as activity_move_offset;
    component.offset = new Vector3(x , y , z);
    component.time = seconds;
  }

	/* on a GameObject */
  public void Start() {
		speed.x = offset.x / time;
		speed.y = offset.y / time;
		speed.z = offset.z / time;
		/* time before destory Object script */
    move_time = time;
  }

	public void Update() {
		var deltaTime = UnityEngine.Time.deltaTime;
		// Caps the last frame's step to the remaining time so total movement equals offset, e.g.
		// offset (2,0,0) over 1s gives speed 2; with 0.3 left and deltaTime 0.5 it moves 0.6.
		if (deltaTime > move_time) deltaTime = move_time;
	  transform.Translate(speed * deltaTime);
		move_time-= deltaTime;
		
		// Destroys only this component; the GameObject stays.
		if (move_time <= 0)
			DestroyObject(this);
	}
}
