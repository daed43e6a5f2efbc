/*
 * Keeps a shared cache of sub-clips cut from source animation clips, so a frame range of a clip
 * can be played as its own named clip. ClipNameFromCache reuses a cached clip name for the same
 * animator, source clip and frame range when that clip is not playing. Otherwise it adds a new,
 * uniquely named clip to the animator's animation and records it. AnimationFrame converts a local
 * time in seconds into the frame numbers this lookup expects.
 */
using System;
using UnityEngine;

using UnityScript.Lang;
using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

[Serializable]
public class activity_play_part : MonoBehaviour{
  
  /* only for cache */
  public static Array clips_cache = new Array();
  public static int counter = 0;

  /* get from local time */
  public static int AnimationFrame(AnimationClip clip , float time) {
    // Truncates toward zero, so a 30 fps clip at 1.5 s gives frame 45; the checked cast throws
    // OverflowException if the product exceeds int.
    return checked((int)(clip.frameRate*time));
  }

  public static string ClipNameFromCache(object animator, AnimationClip sourceClip, int start_frame, int end_frame) {
    for (int i = 0; i < clips_cache.length ; i += 1) {
      var tuple = RuntimeServices.Coerce(clips_cache[i], typeof(Array)) as Array;
      if (RuntimeServices.EqualityOperator(tuple[0], animator) &&
          RuntimeServices.EqualityOperator(tuple[1], sourceClip) &&
          RuntimeServices.EqualityOperator(tuple[2], start_frame) && 
          RuntimeServices.EqualityOperator(tuple[3], end_frame)) {
      	// Only the first matching entry is examined: if its clip is playing, the loop ends and a
      	// fresh copy is created so the running clip is left alone.
      	if (!RuntimeServices.ToBool(RuntimeServices.Invoke(RuntimeServices.GetProperty(animator, "animation"), "IsPlaying", new object[] {tuple[4]})))
        return RuntimeServices.Coerce(tuple[4], typeof (string)) as string;
      	else
      		break;
      }
    }
    // The counter suffix keeps each new clip name unique, even for a repeated clip and range.
    counter+=1;
    var clipPath = string.Format("__play_part__{0}_{1}_{2}_{3}" , sourceClip.name, start_frame, end_frame, counter);
	  UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(animator, "animation"), "AddClip", new object[] {sourceClip, clipPath, start_frame, end_frame}, typeof(MonoBehaviour));
    // Element order must match the indices 0–4 read in the lookup loop above.
    clips_cache.Add(new object[] {animator , sourceClip , start_frame , end_frame , clipPath});
    return clipPath;
  }
}
