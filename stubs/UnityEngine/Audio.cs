// Stand-in for UnityEngine.AudioSource and AudioClip (headless): no sound, the data is kept.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		public void Play() { }
	}
}
