using System;
using UnityEngine;

/// <summary>
/// Scrolls the texture of its renderer's materials over time (the ghost's force field).
/// </summary>
[Serializable]
public class ShieldUvAnimation : MonoBehaviour {
	private float speed = 0.25f;

	public void Update() {
		Renderer r = gameObject.renderer;
		if (!r)
			return;
		Vector2 offset = new Vector2(Time.time * speed, Time.time * speed);
		foreach (Material m in r.sharedMaterials)
			if (m)
				m.mainTextureOffset = offset;
	}
}
