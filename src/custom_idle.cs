/*
 * Holds two editable strings, which the constructor defaults to "idle" and "idle2".
 */
using System;
using UnityEngine;

[Serializable]
public class custom_idle : MonoBehaviour{
	public string idle_name;
	public string idle2_name;
	
	public custom_idle(){
		idle_name = "idle";
		idle2_name = "idle2";
	}
	
	public void Main(){
	}
}
