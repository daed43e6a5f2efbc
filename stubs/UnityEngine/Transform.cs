// Stand-in for UnityEngine.Transform and Space (headless): parent/child tree with local and world pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		Vector3 engineLocalPos;
		Quaternion engineLocalRot = Quaternion.identity;
		Vector3 engineLocalScale = Vector3.one;
		Transform engineParent;
		internal readonly List<Transform> EngineChildren = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return engineLocalPos; } set { engineLocalPos = value; } }
		public Quaternion localRotation { get { return engineLocalRot; } set { engineLocalRot = Quaternion.EngineNormalize(value); } }
		public Vector3 localScale { get { return engineLocalScale; } set { engineLocalScale = value; } }

		public Vector3 position {
			get { return engineParent != null ? engineParent.EngineToWorld(engineLocalPos) : engineLocalPos; }
			set { engineLocalPos = engineParent != null ? engineParent.EngineToLocal(value) : value; }
		}

		public Quaternion rotation {
			get { return engineParent != null ? Quaternion.EngineMul(engineParent.rotation, engineLocalRot) : engineLocalRot; }
			set {
				var q = Quaternion.EngineNormalize(value);
				engineLocalRot = engineParent != null ? Quaternion.EngineNormalize(Quaternion.EngineMul(Quaternion.EngineInverse(engineParent.rotation), q)) : q;
			}
		}

		public Vector3 eulerAngles { get { return rotation.EngineEuler(); } set { rotation = Quaternion.EngineFromEuler(value); } }
		public Vector3 localEulerAngles { get { return engineLocalRot.EngineEuler(); } set { engineLocalRot = Quaternion.EngineFromEuler(value); } }

		public Vector3 right { get { return Quaternion.EngineRotate(rotation, new Vector3(1, 0, 0)); } }
		public Vector3 up { get { return Quaternion.EngineRotate(rotation, new Vector3(0, 1, 0)); } }
		public Vector3 forward { get { return Quaternion.EngineRotate(rotation, new Vector3(0, 0, 1)); } }

		public Transform parent {
			get { return engineParent; }
			set {
				if (value == engineParent || value == this) return;
				for (var p = value; p != null; p = p.engineParent) if (p == this) return;
				var pos = position;
				var rot = rotation;
				var scale = EngineLossyScale();
				EngineSetParent(value);
				position = pos;
				rotation = rot;
				var ps = value != null ? value.EngineLossyScale() : Vector3.one;
				engineLocalScale = new Vector3(EngineDiv(scale.x, ps.x), EngineDiv(scale.y, ps.y), EngineDiv(scale.z, ps.z));
			}
		}

		public Transform root { get { var t = this; while (t.engineParent != null) t = t.engineParent; return t; } }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.Self ? Quaternion.EngineRotate(rotation, translation) : translation);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			var q = Quaternion.EngineFromEuler(eulerAngles);
			if (relativeTo == Space.Self) localRotation = Quaternion.EngineMul(engineLocalRot, q);
			else rotation = Quaternion.EngineMul(q, rotation);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.EngineAngleAxis(angle, axis);
			position = point + Quaternion.EngineRotate(q, position - point);
			rotation = Quaternion.EngineMul(q, rotation);
		}

		public void LookAt(Transform target) { LookAt(target.position, new Vector3(0, 1, 0)); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, new Vector3(0, 1, 0)); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var dir = worldPosition - position;
			if (Vector3.EngineDot(dir, dir) < 1e-10f) return;
			rotation = Quaternion.EngineLookRotation(dir, worldUp);
		}

		public Transform Find(string name)
		{
			// Only direct children are compared by whole name, unlike Unity, where a name with '/'
			// is followed as a path down the hierarchy.
			foreach (var c in EngineChildren) if (c && c.name == name) return c;
			return null;
		}

		public Vector3 TransformPoint(float x, float y, float z) { return EngineToWorld(new Vector3(x, y, z)); }

		public IEnumerator GetEnumerator() { return EngineChildren.FindAll(c => c).GetEnumerator(); }

		// local point of this transform -> world point
		internal Vector3 EngineToWorld(Vector3 p)
		{
			var v = engineLocalPos + Quaternion.EngineRotate(engineLocalRot, Vector3.EngineScale(engineLocalScale, p));
			return engineParent != null ? engineParent.EngineToWorld(v) : v;
		}

		internal Vector3 EngineToLocal(Vector3 w)
		{
			var p = engineParent != null ? engineParent.EngineToLocal(w) : w;
			var v = Quaternion.EngineRotate(Quaternion.EngineInverse(engineLocalRot), p - engineLocalPos);
			return new Vector3(EngineDiv(v.x, engineLocalScale.x), EngineDiv(v.y, engineLocalScale.y), EngineDiv(v.z, engineLocalScale.z));
		}

		Vector3 EngineLossyScale()
		{
			var s = engineLocalScale;
			return engineParent != null ? Vector3.EngineScale(engineParent.EngineLossyScale(), s) : s;
		}

		static float EngineDiv(float a, float b) { return b == 0 ? 0 : a / b; }

		internal void EngineSetParent(Transform p)
		{
			engineParent?.EngineChildren.Remove(this);
			engineParent = p;
			if (p == null) return;
			p.EngineChildren.Add(this);
			if (p.gameObject != null && p.gameObject.EngineIsAsset) EngineMakeAsset();
		}

		void EngineMakeAsset()
		{
			if (gameObject == null || gameObject.EngineIsAsset) return;
			gameObject.EngineIsAsset = true;
			EngineLoop.Scene.Remove(gameObject);
			foreach (var c in EngineChildren) c.EngineMakeAsset();
		}

		internal void EngineCopyPose(Transform src, Transform parent)
		{
			engineLocalPos = src.engineLocalPos;
			engineLocalRot = src.engineLocalRot;
			engineLocalScale = src.engineLocalScale;
			if (parent != null) EngineSetParent(parent);
		}
	}
}
