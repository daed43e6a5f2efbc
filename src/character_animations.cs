/*
 * Loads a character's animation clips from downloaded asset bundles chosen by model id, weapon
 * type and pack index, and merges them into the GameObject's Animation as a coroutine. Load runs
 * LoadInPath on the "characters" folder. Clips are reloaded only when type changed or no clips
 * exist. On success last_loaded_type records type; if nothing loaded, type falls back to none and
 * loading restarts through body.animations.Load.
 */
using System;
using UnityEngine;
using System.Collections;

using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class character_animations : MonoBehaviour{
  public AnimationTypes type;
  /// <summary>
  /// Compared with type to skip reloading the same weapon set.
  /// </summary>
  private AnimationTypes last_loaded_type;
  
  /* Constructor Character_animations */
  public character_animations() {
    type = AnimationTypes.Hands;
  }

  public IEnumerator Load(int max_pack_id) {
    yield return StartCoroutine_Auto(LoadInPath("characters", max_pack_id));
  }

	public IEnumerator LoadInPath(string path , int max_pack_id ) {
      int i;
      int weapon_index = 0;
      object character = GetComponent("character");

      var animationtouse = "idle";
	    object customidle = GetComponent("custom_idle");
	    // A custom_idle component overrides which clip is kept as the temporary idle.
	    if (RuntimeServices.ToBool(customidle)) animationtouse = RuntimeServices.Coerce(RuntimeServices.GetProperty(customidle, "idle_name"), typeof (string)) as string;

		  // Without a character component, character_pet supplies model_id, parameters and
		  // actions.
		  if (!RuntimeServices.ToBool(character)) character = GetComponent("character_pet");

      if (last_loaded_type != type || gameObject.animation == null || gameObject.animation.GetClipCount()==0) {
			
        // Pets and non-player models always use type none, so weapon index 0.
        if (RuntimeServices.ToBool(GetComponent("character_pet")) || !funcs.IsPlayerModel(RuntimeServices.Coerce(RuntimeServices.GetProperty(character, "model_id"), typeof (string)) as string))
          type = AnimationTypes.none;
        if (type == AnimationTypes.none)
          weapon_index = 0;
        else if (type == AnimationTypes.Hands)
          weapon_index = 0;
        else if (type == AnimationTypes.OneHanded)
          weapon_index = 1;
        else if (type == AnimationTypes.TwoHanded)
          weapon_index = 2;
        else if (type == AnimationTypes.Hammer)
          weapon_index = 3;
        else if (type == AnimationTypes.Glaive)
          weapon_index = 4;      
	
		int start_index;
		// With an "inventory" object only pack 0 is requested; otherwise packs 1 to
		// MaxAnimationsPack, one fewer when ADDITIONAL_ANIMATIONS is off, e.g. 3 with the flag off
		// gives packs 1 and 2.
		if (GameObject.Find("inventory")) {
		 	start_index = 0;
		 	max_pack_id = 0;
		 	} else {
		    max_pack_id = RuntimeServices.UnboxInt32(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "parameters"), "MaxAnimationsPack"));
		    if (!@params.ADDITIONAL_ANIMATIONS) max_pack_id-=1;
		    start_index = 1;
		}
		
		var rename_animation=true;
		var idle_clone=null as AnimationClip;
		for (i = start_index; i <= max_pack_id; i += 1) {
		      // E.g. path "characters", model_id M, weapon_index 2, i 1 gives
		      // "characters/M/animations/2_1".
		      string bundle_path = path + "/" + RuntimeServices.GetProperty(character, "model_id").ToString() + "/animations/" + weapon_index.ToString() + "_" + i.ToString();
		      yield return UnityRuntimeServices.Invoke(assets.downloader, "AssetDownloadWhileExists", new object[] {gameObject, bundle_path, false}, typeof(MonoBehaviour));
		      var bundle = UnityRuntimeServices.Invoke(assets.downloader, "GetAsset", new object[] {bundle_path}, typeof(MonoBehaviour)) as AssetBundle;
		      GameObject animations = null;
		      if (bundle) {
		        var bundle_request = bundle.LoadAsync(bundle.mainAsset.name, typeof (object));
		        yield return bundle_request;
		        animations = Instantiate(bundle_request.asset, new Vector3(0, 1000, 0), Quaternion.identity) as GameObject;
		      }
		      yield return null;
		      if (animations) {
							// firstly, we need to rename idle animation
							if (rename_animation) {
								// Before the first bundle's clips are added, the current idle clip
								// is copied as "old_idle" and crossfaded to, so the character
								// keeps animating while the old clips are removed.
								if (idle_clone==null) {
					        foreach (AnimationState state in gameObject.animation) {
					          if (state.clip.name == animationtouse) {
					            idle_clone = state.clip;
					            idle_clone = Instantiate(idle_clone) as AnimationClip;
					            idle_clone.name = "old_idle";
					            gameObject.animation.AddClip(idle_clone, idle_clone.name);
					            gameObject.animation.CrossFade(idle_clone.name , 0);
					          }
					        }
					      }
					      // Removes every clip except old_idle, yielding a frame after each, and
					      // repeats until at most one clip remains.
					      while (gameObject.animation.GetClipCount()>1) {
					        foreach (AnimationState state in gameObject.animation) {
					            if (idle_clone == null || state.clip.name != idle_clone.name) {
					              gameObject.animation.RemoveClip(state.clip);
					            }
					            yield return null;
					        }
					        yield return null;
					      }
					      // Cleanup happens once per load, so later packs only add clips.
					      rename_animation=false;
							}

		          foreach (AnimationState state in animations.animation) {
		              gameObject.animation.AddClip(state.clip, state.name);
		            }
		            // The instantiated bundle object is discarded once its clips are copied.
		            Destroy(animations);
		      } else {
		        // A missing bundle ends the loop; in pack-0 mode it raises max_pack_id to 1 so
		        // pack 1 is tried next.
		        if (start_index == 0) max_pack_id = 1;
		        else break;
		      }
		    }
		    if (gameObject.animation) {
		      if (gameObject.animation.GetClipCount()>0) {
		        last_loaded_type = type;
		        // Switches to idle and waits 0.3 × game_speed seconds before dropping the old_idle
		        // copy.
		        UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(character, "actions"), "idle", new object[] {}, typeof(MonoBehaviour));
		        yield return new WaitForSeconds(0.3f * @params.game_speed);
		        if (idle_clone)
		          {
		          gameObject.animation.RemoveClip(idle_clone);
		          Destroy(idle_clone);
		          }
		      } else {
		        // No clips loaded: retry with type none, which uses weapon index 0.
		        type = AnimationTypes.none;
		        UnityRuntimeServices.Invoke(RuntimeServices.GetProperty(RuntimeServices.GetProperty(character, "body"), "animations"), "Load", new object[] {max_pack_id}, typeof(MonoBehaviour));
		      }
      }
    }
  }
}
