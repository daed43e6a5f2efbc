/*
 * Holds sound and music volume and enable settings and plays clips. PlayAudioClipOnce spawns a
 * temporary GameObject with an AudioSource that is destroyed after the clip's length; PlayMusic
 * loads a named clip from music_assets and loops it on one shared music GameObject.
 */
using System;
using UnityEngine;
using Boo.Lang;

using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[System.Serializable]
public class sounds_manager {
	public AssetBundle music_assets;
	public float music_volume;
	public bool music_enabled;
	public object music_game_object;

	public float sound_volume;
	public bool sound_enabled;

	public AssetBundle sounds_assets;

	public Array sounds_all;

	/* constructor Sounds_manager */
	public sounds_manager() {
		music_volume = 1.0f;
		music_enabled = true;
		sound_volume = 1.0f;
		sound_enabled = true;
		sounds_all = new Array();
	}

	/// <summary>
	/// Throws an Exception with msg when cond is false.
	/// </summary>
	public void Inv(bool cond , string msg ) {
		if (!cond) throw new Exception("sounds_manager inv failed: " + msg);
	}

	public void Update() {
	}

	public void DestroyAllSounds() {
		// Only replaces the array with an empty one; nothing else is stopped.
		sounds_all = new Array();
	}

	public void SetVolume() {
	}

  public void PlayAudioClipOnce(AudioClip audioClip, Vector3 position, Transform parent) {

    // Zero volume or disabled sound skips playback entirely.
    if (sound_volume == 0 || sound_enabled == false) 
			return;


    if (!audioClip) {
      funcs.Print("\tSound not found");
      return;
    }
    var go = new GameObject("One shot audio");
    go.transform.position = position;
    var audioSource = (AudioSource)(go.AddComponent(typeof(AudioSource)));
		audioSource.clip = audioClip;
		audioSource.volume = sound_volume;
    audioSource.Play();
		audioSource.transform.parent = parent;
    
    // Destroyed after audioClip.length seconds, when the clip ends.
    GameObject.Destroy(go, audioClip.length);
  }

  public AudioClip PlayMusic(string musicName) {
		if (music_enabled == false) 
			return default(AudioClip);
		var audioClip = music_assets.Load(musicName) as AudioClip;
		if (audioClip == null) {
			funcs.Print("\tMusic not found: " + musicName);
			return default(AudioClip);
		} else {
			var audioSource=null as AudioSource;
			// The music object is created on first use and reused, so each call replaces the clip
			// on the same source and only one track plays.
			if (music_game_object as GameObject == null) {
				music_game_object = new GameObject("GameObject music");
				audioSource = (AudioSource)(music_game_object as GameObject).AddComponent(typeof(AudioSource));
			} else
				audioSource=(AudioSource)(music_game_object as GameObject).GetComponent(typeof(AudioSource));

			Inv(audioSource != null, "audioSource != null");

			audioSource.clip = audioClip;
			audioSource.volume = music_volume;
			audioSource.loop = true;
			audioSource.Play();
			return audioSource.clip;
		}   
  }

  public void BattleStart() {
  }
}
