// Stand-in for UnityEngine.Texture / Texture2D / Font (headless): sizes and a blank pixel buffer, nothing drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		Color[] enginePixels;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		int EngineIndex(int x, int y)
		{
			if (width <= 0 || height <= 0) return -1;
			x = x < 0 ? 0 : x >= width ? width - 1 : x;
			y = y < 0 ? 0 : y >= height ? height - 1 : y;
			return y * width + x;
		}

		public Color GetPixel(int x, int y)
		{
			int i = EngineIndex(x, y);
			return enginePixels != null && i >= 0 ? enginePixels[i] : new Color(0, 0, 0, 0);
		}

		public void SetPixel(int x, int y, Color color)
		{
			int i = EngineIndex(x, y);
			if (i < 0) return;
			if (enginePixels == null) enginePixels = new Color[width * height];
			enginePixels[i] = color;
		}

		/// <summary>
		/// Empty here; Unity uploads set pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Font : Object { }
}
