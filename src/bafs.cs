/*
 * Paces baf displays on a character. US_BAF, run as a coroutine, parses msg into target, stat code
 * and signed value, queues a BafInfo, waits until bafs_delta seconds have passed since the last
 * show, then shows the oldest queued baf and moves it to bafs_live. Bafs arriving within
 * deviation_time of the previous one translate at angles from GetDeviationAngle, whose sign
 * alternates.
 */
using UnityEngine;
using UnityScript.Lang;
using System.Collections;

[System.Serializable]
public class bafs : MonoBehaviour {
	public float bafs_delta = 0.43f;
	
	public float deviation_time = 0.43f;
	public Array bafs_queued = new Array();
	public Array bafs_live = new Array();
	public float bafs_time_last = 0;
	
	public float deviation_angle = 15.0f;
	public int id = 0;
	
	public IEnumerator US_BAF(string msg, bool immediately, bool callback, bool depended) {
		id++;
		string target = funcs.Part(msg, 1, "1");
		string dir = funcs.Part(msg, 2, "DEF");
		if (dir == "0") {
			dir = "DEF";
		} else if (dir == "1") {
			dir = "DEX";
		} else if (dir == "2") {
			dir = "RAG";
		} else if (dir == "3") {
			dir = "STR";
		} else if (dir == "4") {
			dir = "VIT";
		}
		string value = funcs.Part(msg, 3, "34");
		// A value without a minus gets an explicit plus, so "34" becomes "+34" while "-5" stays as
		// is.
		if (!value.Contains("-")) value = "+" + value;
		
		object receiver = funcs.GetUserOrEnemyCharacterScript(target);
		if (Boo.Lang.Runtime.RuntimeServices.ToBool(receiver)) {
		
			BafInfo last_baf = null;
			
			if (bafs_queued.length > 0) {
				last_baf = (BafInfo)bafs_queued[bafs_queued.length-1];
			} else if (bafs_live.length > 0) {
				last_baf = (BafInfo)bafs_live[bafs_live.length-1];
			}
			
			var last_react = last_baf==null ? null : last_baf.sfx_react;
			// Deviation applies only when the latest baf, queued first and live otherwise, was
			// created less than deviation_time seconds ago.
			var canDeviation = last_baf!=null && Time.time-last_baf.create_time < deviation_time;
			
			if (canDeviation && last_react) {
				if (!last_react.do_translate) {
					last_react.do_translate = true;
					last_react.SetDeviationAngle(GetDeviationAngle());
				}
			}
			
			
			bafs_queued.push( new BafInfo(id, dir, value, false));
			// Each waiting coroutine polls once per frame, and each show resets bafs_time_last, so
			// shows are spaced at least bafs_delta apart.
			while(Time.time - bafs_time_last < bafs_delta)
				yield return null;
			
			if (0 < bafs_queued.length) {
				bafs_time_last = Time.time;
				var baf = (BafInfo)bafs_queued.shift();
				baf.Show(receiver, this, canDeviation);
				bafs_live.push(baf);
				
				if (last_baf!=null && canDeviation && baf.sfx_react!=null) {
					if (baf.sfx_react.tan==0) baf.sfx_react.SetDeviationAngle(GetDeviationAngle());
					baf.sfx_react.do_translate = true;
				}
			}
		}
		
		yield return null;
	}
	
	public void Clear() {
		bafs_queued = new Array();
		bafs_live = new Array();
		bafs_time_last = 0;
	}
	
	public float GetDeviationAngle() {
		var a = deviation_angle;
		// The sign flips on each call, giving 15, -15, 15 and so on.
		deviation_angle *= -1;
		return a;
	}

	public void Main() {
		
	}

}
