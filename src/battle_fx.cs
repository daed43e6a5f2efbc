/*
 * Drives the low-health and death screen effects from a stored health fraction. BloodScreen only
 * records a pending value, and UpdateScreen copies it into player_hp, except in the editor or when
 * funcs.IsLocal() returns true. Update then reads player_hp every frame: it pulses a red screen
 * mask while health is low, and at exactly zero it drifts the camera's color-ramp offsets. Start
 * must run first so that colorshader holds the camera component.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;

using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class battle_fx : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Starts at 1 (full health), so no effect shows until UpdateScreen applies a lower value.
	/// </summary>
	private float player_hp;
	private object fx2d_screenmask;
	private object colorshader;
	/// <summary>
	/// Pending value written by BloodScreen; it has no visible effect until UpdateScreen copies it.
	/// </summary>
	private float newer_hp;
	
	public battle_fx() {
		player_hp = 1;
	}
	
	public void Start(){
		colorshader = GameObject.Find("camera")
			.GetComponent("ColorCorrectionEffect");
	}
	
	public void UpdateScreen(){
		if (Application.isEditor || funcs.IsLocal()) {
			return;
		}
		player_hp = newer_hp;
	}
	
	public void BloodScreen(float new_hp){
		newer_hp = new_hp;
	}
	
	public void Update(){
		{
			// The mask is looked up lazily: each frame it searches by name until the object
			// exists. It is stored untyped, so every later property change goes through runtime
			// lookups.
			bool has_mask = RuntimeServices.ToBool(fx2d_screenmask);
			if (!(has_mask)) {
				GameObject mask;
				mask = GameObject.Find("fx2d_screenmask");
				if (mask != null) {
					mask.transform.position = new Vector3(0, 0, 0);
					fx2d_screenmask = mask.guiTexture;
				}
			} else {
				// Low-health band is (0, 0.31). For example, 0.2 gives red 0.3 and an alpha
				// ping-ponging over Time.time/6 between 0 and 0.2.
				if (player_hp > 0 && player_hp < 0.31f) {
					RuntimeServices.SetProperty(fx2d_screenmask, "enabled", true);
					if (player_hp > 0.1f) {
						RuntimeServices.SetProperty(fx2d_screenmask, "color", (new Color((0.5f - player_hp), 0, 0, Mathf.PingPong((Time.time / (30 * player_hp)), 0.2f))));
					} else {
						// For 0.05 < hp ≤ 0.1, e.g. 0.08, red is 0.42 and alpha swings up to 0.3
						// over Time.time/1.6, so it pulses faster as health drops.
						if (player_hp > 0.05f) {
							RuntimeServices.SetProperty(fx2d_screenmask, "color", (new Color((0.5f - player_hp), 0, 0, Mathf.PingPong((Time.time / (20 * player_hp)), 0.3f))));
						} else {
							// At or below 0.05, the red is fixed at 0.7 and the pulse no longer
							// depends on health.
							RuntimeServices.SetProperty(fx2d_screenmask, "color", (new Color(0.7f, 0, 0, Mathf.PingPong(Time.time, 0.3f))));
						}
					}
				} else {
					RuntimeServices.SetProperty(fx2d_screenmask, "enabled", false);
				}
				// Only exact zero counts as dead. Each frame R climbs toward 0.1 and G and B fall
				// toward -0.2 and -0.3 by deltaTime/10. Each test comes before its step, so a
				// value can pass its limit by one step.
				if (player_hp == 0) {
					RuntimeServices.SetProperty(colorshader, "enabled", true);
					float step;
					step = Time.deltaTime / 10;
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", RuntimeServices.GetProperty(colorshader, "rampOffsetR"), 0.1f))) {
						RuntimeServices.SetProperty(colorshader, "rampOffsetR", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetProperty(colorshader, "rampOffsetR"), step));
					}
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetProperty(colorshader, "rampOffsetG"), (0.2f * -1)))) {
						RuntimeServices.SetProperty(colorshader, "rampOffsetG", RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetProperty(colorshader, "rampOffsetG"), step));
					}
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetProperty(colorshader, "rampOffsetB"), (0.3f * -1)))) {
						RuntimeServices.SetProperty(colorshader, "rampOffsetB", RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetProperty(colorshader, "rampOffsetB"), step));
					}
					RuntimeServices.SetProperty(fx2d_screenmask, "enabled", false);
				} else {
					// Any nonzero health resets all offsets, so returning above zero restores
					// normal colors at once.
					RuntimeServices.SetProperty(colorshader, "enabled", false);
					RuntimeServices.SetProperty(colorshader, "rampOffsetR", 0);
					RuntimeServices.SetProperty(colorshader, "rampOffsetG", 0);
					RuntimeServices.SetProperty(colorshader, "rampOffsetB", 0);
				}
			}
		}
	}
	
	public void Main() {
	}
}
