// Stand-in for UnityEngine.Mathf and UnityEngine.Random (headless); Random is reseeded by EngineHost.Reset.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
		public static float PingPong(float t, float length)
		{
			if (length == 0) return 0;
			float m = t - (float)Math.Floor(t / (length * 2)) * length * 2;
			return length - Math.Abs(m - length);
		}
	}

	public static class Random
	{
		/// <summary>
		/// Fixed seed 0: each run repeats one sequence, unlike Unity's varying start seed.
		/// </summary>
		internal static System.Random EngineRng = new System.Random(0);

		public static int Range(int min, int max) { return min >= max ? min : EngineRng.Next(min, max); }
		public static float value { get { return (float)EngineRng.NextDouble(); } }
	}
}
