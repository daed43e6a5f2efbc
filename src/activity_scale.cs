using System;
using UnityEngine;

[Serializable]
public class activity_scale : MonoBehaviour{
  public float time;
  public float size;
  private float speed;
  private character_body body;

	public static void Add(object obj , string sizeString , string timeString ) {
    var size_1 = funcs.StrToFloat(sizeString);
    var time_1 = funcs.StrToFloat(timeString);
    var component1 = UnityScript.Lang.UnityRuntimeServices.Invoke(Boo.Lang.Runtime.RuntimeServices.GetProperty(obj, "gameObject"), 
      "AddComponent", 
      new object[] {typeof(activity_scale)}, typeof(MonoBehaviour)) as activity_scale;
    component1.size = size_1;
    component1.time = time_1;
  }

	/* on a GameObject */
  public void Start() {
		body = GetComponent(typeof(character_body)) as character_body;
		// Size is measured as a ratio to the initial size. Ratio 1, target 2 and time 0.5 give 2
		// per second.
		speed = Mathf.Abs((transform.localScale.x / body.SizeInitX()) - size) / time;
  }

	public void Update() {
		var stop = true;
		var dt = Time.deltaTime * speed;
		var size_x = body.SizeX();
		var new_size = 0f;
		var stop_ = false;
		// Steps toward size from either side and clamps on arrival, so it never passes the target.
		if (size_x < size) {
			new_size = size_x + dt;
			if (new_size >= size) {
				new_size = size;
				stop_ = true;
			}
		} else if (size_x > size)  {
			new_size = size_x - dt;
			if (new_size <= size) {
				new_size = size;
				stop_ = true;
			}
		} else {
			new_size = size;
			stop_ = true;
		}

		body.DoScale(new_size);

		// stop is always true, so this destroys the component only once the target is reached.
		if (stop_ == stop) DestroyObject(this);		
  }
}
