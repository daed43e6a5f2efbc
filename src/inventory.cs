using System;
using UnityEngine;

/// <summary>
/// Dressing-room camera: the mouse wheel moves the "camera" toward the character and back, at most
/// scroll_max units from where zooming began. Once cam_zoom_to_y_changed is set, the zoomed camera
/// stays within cam_zoom_to_y_max of its starting height.
/// </summary>
[Serializable]
public class inventory : MonoBehaviour {
	public float scroll_max = 1f;
	public float cam_zoom_to_y_max = 0.5f;
	public bool cam_zoom_to_y_changed = false;
	private float zoom = 0;
	private bool started = false;
	private Vector3 start_pos;

	public void Update() {
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		GameObject cam = GameObject.Find("camera");
		if (wheel == 0 || !cam)
			return;
		if (!started) {
			start_pos = cam.transform.position;
			started = true;
		}
		zoom += wheel;
		if (zoom < 0)
			zoom = 0;
		if (zoom > scroll_max)
			zoom = scroll_max;
		Vector3 target = assets.player ? assets.player.transform.position : start_pos + cam.transform.forward;
		float dist = Vector3.Distance(start_pos, target);
		Vector3 p = dist > 0 ? start_pos + (target - start_pos) * (zoom / dist) : start_pos;
		if (cam_zoom_to_y_changed) {
			if (p.y < start_pos.y - cam_zoom_to_y_max)
				p.y = start_pos.y - cam_zoom_to_y_max;
			if (p.y > start_pos.y + cam_zoom_to_y_max)
				p.y = start_pos.y + cam_zoom_to_y_max;
		}
		cam.transform.position = p;
	}
}
