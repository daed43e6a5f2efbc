// Stand-in for UnityEngine.Light (headless): data only, nothing is lit.
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}
}
