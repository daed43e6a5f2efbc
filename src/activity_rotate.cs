/*
 * Rotates a game object by given Euler angles over a given time, then removes itself. Add parses
 * the string arguments and attaches the component. Start turns the totals into degrees per second.
 * Update turns the object about its own right, up and forward axes in that order. The last step is
 * clamped so the total turn matches the requested angles.
 */
using System;
using UnityEngine;

using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class activity_rotate : MonoBehaviour{
  public float time;
  public Vector3 angles;
  private Vector3 speed;
	private float rotate_time;

	public static void Add(object obj , string angle_x , string angle_y , string angle_z , string timeString ) {
    var angle_x1 = funcs.StrToFloat(angle_x);
    var angle_y1 = funcs.StrToFloat(angle_y);
    var angle_z1 = funcs.StrToFloat(angle_z);
    var time_1 = funcs.StrToFloat(timeString);
    var component = UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(obj, "gameObject"), 
      "AddComponent", 
      new object[] {typeof(activity_rotate)}, typeof(MonoBehaviour)) as activity_rotate;
    component.angles = new Vector3(angle_x1 , angle_y1 , angle_z1);
    component.time = time_1;
  }

  public void Start() {
		// Degrees per second per axis; for example 90 degrees over 2 seconds gives 45.
		speed.x = angles.x / time;
		speed.y = angles.y / time;
		speed.z = angles.z / time;
    rotate_time = time;
  }

	public void Update() {
		var deltaTime = UnityEngine.Time.deltaTime;
		// Clamping the last frame's step to the remaining time keeps the summed rotation equal to
		// angles instead of overshooting.
		if (deltaTime > rotate_time) deltaTime = rotate_time;
		
		var right_ = transform.right;
		var position = transform.position;
		if (angles.x != 0) transform.RotateAround(position , right_ , (speed.x * deltaTime));
		// transform.up and transform.forward are read after the preceding rotation, so later axes
		// follow the already-turned orientation.
		if (angles.y != 0) transform.RotateAround(position , transform.up , (speed.y * deltaTime));
		if (angles.z != 0) transform.RotateAround(position , transform.forward , (speed.z * deltaTime));
		rotate_time-= deltaTime;
		
		if (rotate_time <= 0)
			DestroyObject(this);
	}
}
