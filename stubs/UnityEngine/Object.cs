// Stand-in for UnityEngine.Object (headless): identity, fake null, Destroy (deferred), Instantiate (deep copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int engineNextId;
		internal int EngineId = ++engineNextId;
		internal bool EngineDestroyed;
		string engineName = "";

		public Object() { }

		public string name { get { return EngineGetName(); } set { EngineSetName(value); } }
		internal virtual string EngineGetName() { return engineName; }
		internal virtual void EngineSetName(string value) { engineName = value; }

		public int GetInstanceID() { return EngineId; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.EngineDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o)
		{
			if (o == null) return EngineDestroyed;
			if (o is Object other) return this == other;
			return false;
		}

		public override int GetHashCode() { return EngineId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			if (obj is Transform) {
				EngineLoop.Log("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.", "", LogType.Error);
				return;
			}
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static Object Instantiate(Object original)
		{
			return EngineInstantiate(original, null, null);
		}

		static Object EngineInstantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
			if (original is GameObject go) return EngineCloneTree(go, out _, position, rotation);
			if (original is Component c && c.gameObject) {
				EngineCloneTree(c.gameObject, out var map, position, rotation);
				return (Object)map[c];
			}
			// Shallow copy: reference fields, such as a Material's property dictionary, stay
			// shared with the original, unlike Unity, whose copy is independent.
			var copy = (Object)original.MemberwiseClone();
			copy.EngineId = ++engineNextId;
			copy.EngineDestroyed = false;
			copy.engineName = original.engineName + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineInstantiate(original, position, rotation);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in EngineLoop.Scene) {
				if (!go || !go.active) continue;
				// For GameObject or a base such as Object, only game objects are added and their
				// components skipped; Unity also returns components when asked for Object.
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				else foreach (var c in go.EngineComponents) if (c && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		// Deep copy of a hierarchy into the scene; references inside it are remapped to the copies.
		static GameObject EngineCloneTree(GameObject root, out Dictionary<object, object> map, Vector3? position, Quaternion? rotation)
		{
			var m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map = m;
			var gos = new List<GameObject>();
			var pairs = new List<(Component orig, Component copy)>();
			GameObject Copy(GameObject src, Transform parent)
			{
				var dst = new GameObject(src.name, true);
				dst.EngineActive = src.EngineActive;
				m[src] = dst;
				m[src.transform] = dst.transform;
				var t = dst.transform;
				t.EngineCopyPose(src.transform, parent);
				gos.Add(dst);
				foreach (var c in src.EngineComponents) {
					if (!c || c is Transform) continue;
					var nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.EngineGO = dst;
					dst.EngineComponents.Add(nc);
					m[c] = nc;
					pairs.Add((c, nc));
				}
				foreach (var child in src.transform.EngineChildren.ToArray()) if (child) Copy(child.gameObject, t);
				return dst;
			}
			var result = Copy(root, null);
			result.name = root.name + "(Clone)";
			if (position.HasValue) result.transform.position = position.Value;
			if (rotation.HasValue) result.transform.rotation = rotation.Value;
			Func<object, object> remap = null;
			remap = v => {
				if (v == null || v is string) return v;
				if (m.TryGetValue(v, out var r)) return r;
				if (v is Array a) {
					var na = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < na.Length; i++) na.SetValue(remap(na.GetValue(i)), i);
					return na;
				}
				if (v is IDictionary dict && !(v is Object)) {
					IDictionary nd;
					try { nd = (IDictionary)Activator.CreateInstance(v.GetType()); }
					catch { return v; }
					foreach (DictionaryEntry e in dict) nd[e.Key] = remap(e.Value);
					return nd;
				}
				if (v is IList list && !(v is Object)) {
					IList nl;
					try { nl = (IList)Activator.CreateInstance(v.GetType()); }
					catch { return v; }
					foreach (var e in list) nl.Add(remap(e));
					return nl;
				}
				return v;
			};
			foreach (var (orig, copy) in pairs) {
				// Every non-readonly instance field is copied, private and unserializable ones
				// such as dictionaries included, unlike Unity, which copies only serialized
				// fields.
				for (var type = orig.GetType(); type != null && type != typeof(Component); type = type.BaseType)
					foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly) f.SetValue(copy, remap(f.GetValue(orig)));
			}
			foreach (var (orig, copy) in pairs) copy.EngineCopyFrom(orig, remap);
			foreach (var go in gos) EngineLoop.Scene.Add(go);
			foreach (var (orig, copy) in pairs) EngineLoop.Added(copy);
			return result;
		}
	}
}
