// Stand-in for UnityEngine's Physics queries, RaycastHit, Collider, BoxCollider and SphereCollider (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's RaycastHit also carries rigidbody, triangleIndex, textureCoord and
	/// barycentricCoordinate, which this stub does not fill or offer.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	// Rays are tested against the enabled Box and Sphere colliders of active objects, with their real shapes.
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Candidates(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, distance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		// All hits along the ray, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// Unity's RaycastAll documents no order for its results. Code that depends on the
			// nearest-first sort below can therefore behave differently in the engine.
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Candidates(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, distance)) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		static IEnumerable<Collider> Candidates(int layerMask)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
					yield return c;
			}
		}
	}

	/// <summary>
	/// Unity also has Capsule, Mesh, Terrain and Wheel colliders, and Collider there has
	/// attachedRigidbody and sharedMaterial. This stub has only Box and Sphere colliders, so rays
	/// can hit nothing else.
	/// </summary>
	public abstract class Collider : Component
	{
		bool _enabled = true;
		bool _isTrigger;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }

		// World-space axis-aligned box around the collider.
		public abstract Bounds bounds { get; }

		// Hits only from outside the shape, as Unity's colliders.
		public abstract bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance);

		protected bool MakeHit(Ray ray, float t, Vector3 normal, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			if (t < 0f || t > maxDistance) return false;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.normal = normal.normalized;
			hitInfo.distance = t;
			hitInfo.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 _center = Vector3.zero;
		Vector3 _size = Vector3.one;

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 size { get { return _size; } set { _size = value; } }

		public override Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 e = _size * 0.5f;
				Bounds b = new Bounds(m.MultiplyPoint3x4(_center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(_center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// Slab test in the collider's local space (position, rotation and scale of the transform).
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Matrix4x4 toWorld = transform.localToWorldMatrix;
			Matrix4x4 toLocal = toWorld.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin) - _center;
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 e = _size * 0.5f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < -e[i] || o[i] > e[i]) return false;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (axis < 0 || tMin < 0f) return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			return MakeHit(ray, tMin, toLocal.transpose.MultiplyVector(n), maxDistance, out hitInfo);
		}
	}

	public class SphereCollider : Collider
	{
		Vector3 _center = Vector3.zero;
		float _radius = 0.5f;

		public Vector3 center { get { return _center; } set { _center = value; } }
		public float radius { get { return _radius; } set { _radius = value; } }

		Vector3 WorldCenter { get { return transform.localToWorldMatrix.MultiplyPoint3x4(_center); } }

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return _radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
			}
		}

		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }

		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = oc.sqrMagnitude - r * r;
			if (q <= 0f) return false;
			float disc = b * b - q;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			return MakeHit(ray, t, ray.GetPoint(t) - c, maxDistance, out hitInfo);
		}
	}
}
