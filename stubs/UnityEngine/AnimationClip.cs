// Stand-in for UnityEngine.AnimationClip (headless): a named clip with a length and a frame rate, no curves.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		public float frameRate { get; set; } = 30f;
	}
}
