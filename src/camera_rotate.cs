/*
 * Exposes one serialised float field, angle, which the constructor sets to zero.
 */
using System;
using UnityEngine;

[Serializable]
public class camera_rotate : MonoBehaviour{
	public float angle;
	
	public camera_rotate(){
		angle = 0;
	}
	
	public void Main(){
	}
	
	
}
