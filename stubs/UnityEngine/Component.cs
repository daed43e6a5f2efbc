// Stand-in for UnityEngine.Component / Behaviour / MonoBehaviour (headless): attachment, lookups, enabled, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject EngineGO;

		public Transform transform { get { return EngineGO != null ? EngineGO.transform : null; } }
		public GameObject gameObject { get { return EngineGO; } }
		public Animation animation { get { return EngineGO != null ? EngineGO.animation : null; } }
		public Renderer renderer { get { return EngineGO != null ? EngineGO.renderer : null; } }

		internal override string EngineGetName() { return EngineGO != null ? EngineGO.name : base.EngineGetName(); }
		internal override void EngineSetName(string value)
		{
			if (EngineGO != null) EngineGO.name = value;
			else base.EngineSetName(value);
		}

		public Component GetComponent(string type) { return EngineGO != null ? EngineGO.GetComponent(type) : null; }
		public Component GetComponent(Type type) { return EngineGO != null ? EngineGO.GetComponent(type) : null; }
		public T GetComponent<T>() where T : Component { return EngineGO != null ? EngineGO.GetComponent<T>() : null; }
		public Component[] GetComponentsInChildren(Type type) { return EngineGO != null ? EngineGO.GetComponentsInChildren(type) : new Component[0]; }

		internal virtual void EngineTick(float deltaTime) { }
		internal virtual void EngineCopyFrom(Component original, Func<object, object> remap) { }
	}

	public class Behaviour : Component
	{
		bool engineEnabled = true;

		public bool enabled {
			get { return engineEnabled; }
			set {
				if (engineEnabled == value) return;
				engineEnabled = value;
				if (this is MonoBehaviour mb && EngineGO != null && !EngineGO.EngineIsAsset && EngineGO.EngineActive && this)
					EngineLoop.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool EngineStarted;

		/// <summary>
		/// Unlike Unity, which refuses with an error to start a coroutine on an inactive object,
		/// this starts it on an inactive object too, since EngineLoop.StartCoroutine stops only on
		/// a null routine or an asset.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
		public static void print(object message) { Debug.Log(message); }
	}
}
