// Stand-in for UnityEngine.AnimationState, WrapMode and PlayMode (headless): one clip's play state inside an Animation.
namespace UnityEngine
{
	/// <summary>
	/// Only three of Unity's wrap modes exist here; Unity also has PingPong and ClampForever.
	/// </summary>
	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

	public enum PlayMode { StopAll = 4 }

	public class AnimationState
	{
		internal Animation EngineOwner;
		internal bool EnginePlaying;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			EngineOwner = owner;
			this.clip = clip;
			this.name = name;
		}

		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public WrapMode wrapMode { get; set; }
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }

		public static implicit operator bool(AnimationState s) { return !ReferenceEquals(s, null); }

		internal void EngineStop()
		{
			EnginePlaying = false;
			time = 0f;
		}

		internal void EngineAdvance(float deltaTime)
		{
			time += deltaTime * speed;
			float len = length;
			var mode = wrapMode != WrapMode.Default ? wrapMode : EngineOwner.wrapMode;
			if (mode == WrapMode.Loop) {
				if (len <= 0f) time = 0f;
				else if (time >= len || time < 0f) time -= (float)System.Math.Floor(time / len) * len;
			} else if (speed >= 0f ? time >= len : time <= 0f) EngineStop();
		}
	}
}
