// Stand-in for UnityEngine's Bounds (engine not available here).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		Vector3 _center;
		Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size) { _center = center; _extents = size * 0.5f; }

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 extents { get { return _extents; } set { _extents = value; } }
		public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
		public Vector3 min { get { return _center - _extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return _center + _extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) { _extents = (max - min) * 0.5f; _center = min + _extents; }
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }

		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}

		public bool Intersects(Bounds o)
		{
			Vector3 a = min, b = max, oa = o.min, ob = o.max;
			return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
		}

		public static bool operator ==(Bounds a, Bounds b) { return a._center == b._center && a._extents == b._extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }
		public override bool Equals(object other) { return other is Bounds && _center.Equals(((Bounds)other)._center) && _extents.Equals(((Bounds)other)._extents); }
		public override int GetHashCode() { return _center.GetHashCode() ^ (_extents.GetHashCode() << 2); }
		public override string ToString() { return "Center: " + _center + ", Extents: " + _extents; }
	}
}
