// Stand-in for UnityEngine.Camera (headless): data only; main is the first enabled camera of an active scene object.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

		public static Camera main {
			get {
				foreach (var go in EngineLoop.Scene) {
					if (!go || !go.active) continue;
					foreach (var c in go.EngineComponents) if (c is Camera cam && cam && cam.enabled) return cam;
				}
				return null;
			}
		}
	}
}
