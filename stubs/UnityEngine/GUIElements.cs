// Stand-in for UnityEngine.GUIText and GUITexture (headless): screen-space elements kept as data, nothing is drawn.
namespace UnityEngine
{
	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public Material material { get; set; }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}
}
