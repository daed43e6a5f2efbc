using System;
using UnityEngine;

/// <summary>
/// A floating reaction number such as "+34" or "-30(10)": it rises over its lifetime, drifts
/// sideways by tan once do_translate is set, shows text, and then removes its object.
/// </summary>
[Serializable]
public class sfx_react : MonoBehaviour {
	public string text = string.Empty;
	public bool do_translate = false;
	/// <summary>
	/// Sideways drift per unit of rise; 0 means no angle was set yet.
	/// </summary>
	public float tan = 0;
	private float lifetime = 1.5f;
	private float speed = 0.8f;
	private float age = 0;

	public void SetDeviationAngle(float degrees) {
		tan = (float)Math.Tan(degrees * Math.PI / 180);
	}

	public void Update() {
		age += Time.deltaTime;
		float rise = speed * Time.deltaTime;
		transform.Translate(new Vector3(do_translate ? rise * tan : 0, rise, 0));
		if (age >= lifetime)
			Destroy(gameObject);
	}

	/// <summary>
	/// Headless there is no projection, so the label rises from the middle of the screen.
	/// </summary>
	public void OnGUI() {
		float up = age * speed * 50;
		GUI.Label(new Rect(Screen.width / 2 + (do_translate ? up * tan : 0), Screen.height / 2 - up, 100, 20), text);
	}
}
