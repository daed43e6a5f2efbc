using System;
using UnityEngine;

/// <summary>
/// Turns its object to face the camera each frame, after the camera has moved.
/// </summary>
[Serializable]
public class asset_billboard : MonoBehaviour {
	public void LateUpdate() {
		GameObject cam = GameObject.Find("camera");
		if (cam)
			transform.LookAt(transform.position + cam.transform.forward);
	}
}
