/*
 * Start adds battle_camera and battle_fx components and keeps them in the static fields cam and
 * fx.
 */
using UnityEngine;

[System.Serializable]
public class battle : MonoBehaviour {
	public static object cam = null;
	public static object fx = null;

	public void Start () {
		cam = this.gameObject.AddComponent("battle_camera");
		fx = this.gameObject.AddComponent("battle_fx");
		
	}
	
	public void Main () {
	
	
	}
}
