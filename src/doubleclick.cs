/*
 * A plain class, not a component: the caller forwards mouse presses. OnMouseDown returns true on a
 * press within doubleclickTime of the last OnMouseUp.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;

using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class doubleclick {
	public float doubleclickTime;
	private float clickTime;
	private bool doubleclicked;
	
	public doubleclick() {
		doubleclickTime = 0.3f;
		clickTime = -999;
		doubleclicked = false;
	}
	
	public bool OnMouseDown(){
		// After a double click the flag blocks the next quick press, so three fast clicks count
		// once.
		if (Time.time < clickTime + doubleclickTime && !doubleclicked) {
			doubleclicked = true;
			return true;
		} else {
			doubleclicked = false;
			return false;
		}
	}
	
	public void OnMouseUp(){
		clickTime = Time.time;
	}
	
	public void Main() {
	}
}
