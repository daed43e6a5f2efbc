// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, Material and Mesh (headless): data only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> engineProps = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } };

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			engineProps = new Dictionary<string, object>(source.engineProps);
			mainTextureOffset = source.mainTextureOffset;
		}

		public Color color { get { return (Color)engineProps["_Color"]; } set { engineProps["_Color"] = value; } }
		public Vector2 mainTextureOffset { get; set; }

		public void SetColor(string propertyName, Color color) { engineProps[propertyName] = color; }
		public void SetTexture(string propertyName, Texture texture) { engineProps[propertyName] = texture; }
		public bool HasProperty(string propertyName) { return engineProps.ContainsKey(propertyName); }

		internal void EngineDeclare(string propertyName) { if (!engineProps.ContainsKey(propertyName)) engineProps[propertyName] = null; }
	}

	public class Mesh : Object
	{
	}

	// material/materials give per-renderer copies on first use, sharedMaterial(s) the shared ones (as in Unity).
	public class Renderer : Component
	{
		Material[] engineMats = new Material[0];
		bool[] engineOwned = new bool[0];

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		/// <summary>
		/// A zero-size box at the transform's position, unlike Unity, whose bounds enclose the
		/// rendered mesh in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero); } }

		public Material sharedMaterial {
			get { return engineMats.Length > 0 ? engineMats[0] : null; }
			set { EngineSet(0, value, false); }
		}

		public Material[] sharedMaterials {
			get { return (Material[])engineMats.Clone(); }
			set { EngineSetAll(value, false); }
		}

		public Material material {
			get { return engineMats.Length > 0 ? EngineOwn(0) : null; }
			set { EngineSet(0, value, true); }
		}

		public Material[] materials {
			get {
				for (int i = 0; i < engineMats.Length; i++) EngineOwn(i);
				return (Material[])engineMats.Clone();
			}
			set { EngineSetAll(value, true); }
		}

		Material EngineOwn(int i)
		{
			if (!engineOwned[i] && engineMats[i]) {
				engineMats[i] = new Material(engineMats[i]) { name = engineMats[i].name + " (Instance)" };
				engineOwned[i] = true;
			}
			return engineMats[i];
		}

		void EngineSet(int i, Material m, bool owned)
		{
			if (engineMats.Length == 0) EngineSetAll(new Material[1], false);
			engineMats[i] = m;
			engineOwned[i] = owned;
		}

		void EngineSetAll(Material[] mats, bool owned)
		{
			engineMats = mats != null ? (Material[])mats.Clone() : new Material[0];
			engineOwned = new bool[engineMats.Length];
			for (int i = 0; i < engineOwned.Length; i++) engineOwned[i] = owned;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
		public Mesh sharedMesh { get; set; }
		public bool updateWhenOffscreen { get; set; }
	}
}
