/*
 * Records a path of points and draws it as alternating-colored gizmo lines. AddPoint appends a
 * point, then refreshes the straight-line distance from the first point, a text log of segment
 * speeds, and the distance from the newest point to target.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;

using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class cameramove_path_gizmos : UnityEngine.MonoBehaviour {
	public UnityScript.Lang.Array points;
	public string dists;
	public Vector3 target;
	public Color color;
	public float dist;
	public float dist_to_target;
	
	public cameramove_path_gizmos() {
		points = new UnityScript.Lang.Array(new object[]{});
		dists = System.String.Empty;
		target = Vector3.zero;
		color = Color.green;
		dist = 0;
		dist_to_target = 0;
	}
	
	public void AddPoint(Vector3 point, object time){
		points.push(point);
		if (points.length > 1) {
			// This is the straight distance from the first to the latest point, not the summed
			// path length: (0,0,0) then (3,4,0) gives 5.
			dist = Vector3.Distance((Vector3)points[0], (Vector3)points[checked(points.length - 1)]);
			float segment;
			segment = Vector3.Distance((Vector3)points[checked(points.length - 2)], (Vector3)points[checked(points.length - 1)]);
			// Appends "|segment - time=speed", e.g. "|5 - 2=2.5". Time is untyped, so the division
			// is resolved at runtime.
			dists = RuntimeServices.op_Addition(dists, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("|", segment.ToString()), " - "), time.ToString()), "="), RuntimeServices.InvokeBinaryOperator("op_Division", segment, time).ToString()));
		}
		dist_to_target = Vector3.Distance((Vector3)points[checked(points.length - 1)], target);
	}
	
	public void OnDrawGizmos(){
		for (int index = 0; index < points.length; index = checked(index + 1)) {
			Vector3 point;
			point = (Vector3)points[index];
			// Even indices draw white and odd ones use color, so each segment takes its start
			// point's color.
			Gizmos.color = (index % 2 == (0)) ? Color.white : color;
			// The last point has no successor, so it starts no line.
			if (index != checked(points.length - 1)) {
				Gizmos.DrawLine(point, ((Vector3)(points[checked(index + 1)])));
			}
		}
	}
	
	public void Main() {
	}
}
