// Stand-in for UnityEngine.Animation (headless): a state table per clip name; states advance each frame, no poses are sampled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> engineStates = new List<AnimationState>();
		WrapMode engineWrapMode;

		public Animation() { }

		public AnimationClip clip { get; set; }
		public bool animateOnlyIfVisible { get; set; } = true;

		public WrapMode wrapMode {
			get { return engineWrapMode; }
			set {
				engineWrapMode = value;
				foreach (var s in engineStates) s.wrapMode = value;
			}
		}

		public AnimationState this[string name] {
			get {
				foreach (var s in engineStates) if (s.name == name) return s;
				return null;
			}
		}

		public bool isPlaying {
			get {
				foreach (var s in engineStates) if (s.EnginePlaying) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			var s = this[name];
			return s != null && s.EnginePlaying;
		}

		public bool Play()
		{
			if (clip == null) return false;
			foreach (var s in engineStates) if (s.clip == clip) return Play(s.name);
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null) {
				Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			// Every other playing state is stopped, whereas Unity's default play mode stops only
			// the states in the same layer.
			foreach (var s in engineStates) if (s != state && s.EnginePlaying) s.EngineStop();
			state.EnginePlaying = true;
			return true;
		}

		/// <summary>
		/// All three overloads play the clip at once and ignore fadeLength and mode, unlike Unity,
		/// which blends in over fadeLength (0.3 seconds by default).
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }

		public void Stop()
		{
			foreach (var s in engineStates) s.EngineStop();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			var state = this[newName];
			if (state != null) {
				state.clip = clip;
				return;
			}
			engineStates.Add(new AnimationState(this, clip, newName));
		}

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			if (clip == null) return;
			float rate = clip.frameRate > 0f ? clip.frameRate : 30f;
			var sub = new AnimationClip { name = newName, frameRate = clip.frameRate, length = Math.Max(0, lastFrame - firstFrame) / rate };
			AddClip(sub, newName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			engineStates.RemoveAll(s => ReferenceEquals(s.clip, clip));
		}

		public int GetClipCount() { return engineStates.Count; }

		// Index-based and tolerant of states added or removed while enumerating.
		public IEnumerator GetEnumerator()
		{
			AnimationState last = null;
			int pos = 0;
			while (true) {
				if (last != null) {
					int i = engineStates.IndexOf(last);
					if (i >= 0) pos = i + 1;
				}
				if (pos >= engineStates.Count) yield break;
				last = engineStates[pos];
				yield return last;
			}
		}

		internal override void EngineTick(float deltaTime)
		{
			if (!enabled) return;
			foreach (var s in engineStates.ToArray()) if (s.EnginePlaying) s.EngineAdvance(deltaTime);
		}

		internal override void EngineCopyFrom(Component original, Func<object, object> remap)
		{
			engineStates.Clear();
			foreach (var s in ((Animation)original).engineStates)
				engineStates.Add(new AnimationState(this, remap(s.clip) as AnimationClip ?? s.clip, s.name) {
					time = s.time, speed = s.speed, wrapMode = s.wrapMode, EnginePlaying = s.EnginePlaying
				});
		}
	}
}
