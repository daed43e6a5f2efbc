using System;
using UnityEngine;

/// <summary>
/// Settings of a training dummy model: its damage animation and the frame where each damage stage
/// starts.
/// </summary>
[Serializable]
public class maneken_parameters : MonoBehaviour {
	public string AnimationName = string.Empty;
	public float[] DamagesStartTime;
	public bool IsSkinned = false;
}
