using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Settings of an arena: extra effects for the full arena, and the main light that scenarios fade
/// with light(on,time,delay).
/// </summary>
[Serializable]
public class scene_parameters : MonoBehaviour {
	public GameObject MoreFx;
	public Light MainLight;
	private float start_intensity = -1;
	private int fade_id = 0;

	/// <summary>
	/// After delay seconds, fades the main light up to its starting intensity over time seconds.
	/// </summary>
	public void MainLightOn(float time, float delay) {
		StartCoroutine(Fade(time, delay, true));
	}

	/// <summary>
	/// After delay seconds, fades the main light down to 0 over time seconds.
	/// </summary>
	public void MainLightOff(float time, float delay) {
		StartCoroutine(Fade(time, delay, false));
	}

	/// <summary>
	/// A newer fade stops an older one still running.
	/// </summary>
	private IEnumerator Fade(float time, float delay, bool on) {
		int id = ++fade_id;
		if (!MainLight)
			yield break;
		if (start_intensity < 0)
			start_intensity = MainLight.intensity;
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		float from = MainLight.intensity;
		float to = on ? start_intensity : 0;
		for (float t = 0; t < time && id == fade_id; t += Time.deltaTime) {
			MainLight.intensity = Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		if (id == fade_id)
			MainLight.intensity = to;
	}
}
