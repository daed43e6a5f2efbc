// Stand-in for UnityEngine.Quaternion (headless): public x y z w fields, identity; rotation maths for Transform.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		const float Deg = (float)(180.0 / Math.PI), Rad = (float)(Math.PI / 180.0);

		internal static Quaternion EngineMul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal static Vector3 EngineRotate(Quaternion q, Vector3 v)
		{
			var u = new Vector3(q.x, q.y, q.z);
			var t = Vector3.EngineCross(u, v) * 2f;
			return v + t * q.w + Vector3.EngineCross(u, t);
		}

		internal static Quaternion EngineInverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n == 0) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		internal static Quaternion EngineNormalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n < 1e-8f) return identity;
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		internal static Quaternion EngineAngleAxis(float degrees, Vector3 axis)
		{
			axis = Vector3.EngineNormalize(axis);
			if (Vector3.EngineDot(axis, axis) == 0) return identity;
			double h = degrees * Rad * 0.5;
			float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		// Unity order: rotate about z, then x, then y.
		internal static Quaternion EngineFromEuler(Vector3 e)
		{
			var qx = EngineAngleAxis(e.x, new Vector3(1, 0, 0));
			var qy = EngineAngleAxis(e.y, new Vector3(0, 1, 0));
			var qz = EngineAngleAxis(e.z, new Vector3(0, 0, 1));
			return EngineMul(EngineMul(qy, qx), qz);
		}

		internal Vector3 EngineEuler()
		{
			var r = Vector3.EngineNormalize(EngineRotate(this, new Vector3(1, 0, 0)));
			var u = Vector3.EngineNormalize(EngineRotate(this, new Vector3(0, 1, 0)));
			var f = Vector3.EngineNormalize(EngineRotate(this, new Vector3(0, 0, 1)));
			// matrix columns r, u, f: m12 = f.y, m02 = f.x, m22 = f.z, m10 = r.y, m11 = u.y
			float sx = Math.Clamp(-f.y, -1f, 1f);
			float ex = (float)Math.Asin(sx), ey, ez;
			if (Math.Abs(sx) < 0.99999f) {
				ey = (float)Math.Atan2(f.x, f.z);
				ez = (float)Math.Atan2(r.y, u.y);
			} else {
				ey = (float)Math.Atan2(-r.z, r.x);
				ez = 0;
			}
			return new Vector3(EngineWrap(ex * Deg), EngineWrap(ey * Deg), EngineWrap(ez * Deg));
		}

		static float EngineWrap(float a)
		{
			a %= 360f;
			if (a < 0) a += 360f;
			return a >= 359.9999f || a == 0 ? 0 : a;
		}

		internal static Quaternion EngineLookRotation(Vector3 forward, Vector3 up)
		{
			var f = Vector3.EngineNormalize(forward);
			var r = Vector3.EngineNormalize(Vector3.EngineCross(up, f));
			if (Vector3.EngineDot(r, r) == 0) r = Vector3.EngineNormalize(Vector3.EngineCross(Math.Abs(f.x) < 0.9f ? new Vector3(1, 0, 0) : new Vector3(0, 0, 1), f));
			var u = Vector3.EngineCross(f, r);
			float m00 = r.x, m11 = u.y, m22 = f.z, tr = m00 + m11 + m22;
			Quaternion q;
			if (tr > 0) {
				float s = (float)Math.Sqrt(tr + 1) * 2;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			} else if (m00 > m11 && m00 > m22) {
				float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			} else if (m11 > m22) {
				float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			} else {
				float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return EngineNormalize(q);
		}
	}
}
