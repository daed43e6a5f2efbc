// Stand-in for UnityEngine.ParticleEmitter (headless): emits nothing, so particleCount stays 0.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public int particleCount { get { return 0; } }
	}
}
