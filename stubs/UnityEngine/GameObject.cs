// Stand-in for UnityEngine.GameObject (headless): scene registry, components by type and by class name, activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> EngineComponents = new List<Component>();
		internal bool EngineIsAsset;
		internal bool EngineActive = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true)
		{
			EngineLoop.Scene.Add(this);
		}

		internal GameObject(string name, bool unregistered)
		{
			this.name = name;
			transform = new Transform();
			transform.EngineGO = this;
			EngineComponents.Add(transform);
		}

		internal static GameObject EngineNewAsset(string name)
		{
			return new GameObject(name, true) { EngineIsAsset = true };
		}

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }
		public GUIText guiText { get { return (GUIText)GetComponent(typeof(GUIText)); } }

		public bool active {
			get { return EngineActive; }
			set {
				if (EngineActive == value) return;
				EngineActive = value;
				if (EngineIsAsset || EngineDestroyed) return;
				foreach (var c in EngineComponents.ToArray())
					if (c is MonoBehaviour mb && mb.enabled && c) EngineLoop.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (var child in transform.EngineChildren.ToArray()) if (child) child.gameObject.SetActiveRecursively(state);
		}

		public static GameObject Find(string name)
		{
			// A name is matched whole against each object's own name, unlike Unity, where a name
			// containing '/' is read as a path through the hierarchy.
			foreach (var go in EngineLoop.Scene) if (go.EngineActive && go && go.name == name) return go;
			return null;
		}

		public Component AddComponent(string className)
		{
			var type = EngineLoop.FindComponentType(className);
			if (type == null) {
				EngineLoop.Log("AddComponent asking for invalid type: " + className, "", LogType.Error);
				return null;
			}
			return AddComponent(type);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return null;
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.EngineGO = this;
			EngineComponents.Add(c);
			if (!EngineIsAsset) EngineLoop.Added(c);
			return c;
		}

		public Component GetComponent(string type)
		{
			foreach (var c in EngineComponents) if (c && c.GetType().Name == type) return c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in EngineComponents) if (c && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			var all = GetComponentsInChildren(type);
			return all.Length > 0 ? all[0] : null;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			var found = new List<Component>();
			EngineCollect(type, found);
			return found.ToArray();
		}

		void EngineCollect(Type type, List<Component> found)
		{
			if (!EngineActive) return;
			foreach (var c in EngineComponents) if (c && type.IsInstanceOfType(c)) found.Add(c);
			foreach (var child in transform.EngineChildren) if (child) child.gameObject.EngineCollect(type, found);
		}

		/// <summary>
		/// Empty body: no transform is moved, unlike Unity, which poses this object as the clip
		/// stands at the given time.
		/// </summary>
		public void SampleAnimation(AnimationClip clip, float time) { }
	}
}
