// Stand-in for UnityEngine's Quaternion (engine not available here).
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public float this[int index]
		{
			get { switch (index) { case 0: return x; case 1: return y; case 2: return z; case 3: return w; default: throw new IndexOutOfRangeException("Invalid Quaternion index!"); } }
			set { switch (index) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; case 3: w = value; break; default: throw new IndexOutOfRangeException("Invalid Quaternion index!"); } }
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Unity's Euler order: z, then x, then y (q = qy * qx * qz).
		public Vector3 eulerAngles
		{
			get
			{
				float m12 = 2f * (y * z - w * x);
				float ex, ey, ez;
				if (Mathf.Abs(m12) < 0.999999f)
				{
					ex = Mathf.Asin(-m12);
					ey = Mathf.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = Mathf.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					ex = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
					ey = Mathf.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(Wrap360(ex * Mathf.Rad2Deg), Wrap360(ey * Mathf.Rad2Deg), Wrap360(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap360(float a) { a = a % 360f; if (a <= 0f) a = a < 0f ? a + 360f : 0f; return a >= 360f ? 0f : a; }

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			if (axis.sqrMagnitude < 1E-10f) return identity;
			float h = angle * Mathf.Deg2Rad * 0.5f;
			float s = Mathf.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 1E-10f)
			{
				Debug.Log("Look rotation viewing vector is zero");
				return identity;
			}
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1E-10f) return FromToRotation(Vector3.forward, f);
			r.Normalize();
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		// Rotation whose matrix has the columns r, u, f.
		static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = Mathf.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = Mathf.Sqrt(1f + r.x - u.y - f.z) * 2f;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = Mathf.Sqrt(1f + u.y - r.x - f.z) * 2f;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = Mathf.Sqrt(1f + f.z - r.x - u.y) * 2f;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return Normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 a = fromDirection.normalized, b = toDirection.normalized;
			Vector3 axis = Vector3.Cross(a, b);
			float dot = Vector3.Dot(a, b);
			if (axis.sqrMagnitude < 1E-10f)
			{
				if (dot > 0f) return identity;
				axis = Vector3.Cross(a, Mathf.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up);
				return AngleAxis(180f, axis);
			}
			return AngleAxis(Mathf.Acos(Mathf.Clamp(dot, -1f, 1f)) * Mathf.Rad2Deg, axis);
		}

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			if (n < 1E-20f) return q;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		static Quaternion Normalize(Quaternion q)
		{
			float m = Mathf.Sqrt(Dot(q, q));
			return m < Mathf.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1f);
			return dot > 0.999999f ? 0f : Mathf.Acos(dot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }

		/// <summary>
		/// LerpUnclamped is private in this stub, while Unity's Quaternion has a public static
		/// LerpUnclamped. Code outside this struct can only reach the clamped Lerp here.
		/// </summary>
		static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }

		/// <summary>
		/// SlerpUnclamped is private in this stub, while Unity exposes it as a public static
		/// method. Outside this struct only Slerp, which clamps t to 0..1, and RotateTowards reach
		/// it.
		/// </summary>
		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			float cos = Dot(a, b);
			if (cos < 0f) { cos = -cos; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			if (cos > 0.9995f) return LerpUnclamped(a, b, t);
			float theta = Mathf.Acos(cos);
			float sin = Mathf.Sin(theta);
			float wa = Mathf.Sin((1f - t) * theta) / sin, wb = Mathf.Sin(t * theta) / sin;
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			if (angle == 0f) return to;
			return SlerpUnclamped(from, to, Mathf.Min(1f, maxDegreesDelta / angle));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object other) { if (!(other is Quaternion)) return false; Quaternion o = (Quaternion)other; return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(" + x.ToString("F1", c) + ", " + y.ToString("F1", c) + ", " + z.ToString("F1", c) + ", " + w.ToString("F1", c) + ")";
		}
	}
}
