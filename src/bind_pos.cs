/*
 * Each frame, sets this object's position to parent's position plus offset.
 */
using System;
using UnityEngine;

[Serializable]
public class bind_pos : MonoBehaviour{
  public Transform parent;
  public Vector3 offset;

  public void Update() {
    transform.position = parent.position + offset;
  }
}
