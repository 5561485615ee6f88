// Stand-in for UnityEngine's Transform: hierarchy and local/world placement (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition = Vector3.zero, _localScale = Vector3.one;
		Quaternion _localRotation = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies scales per axis and ignores rotation. Under a rotated parent with non-uniform
		/// scale, the result can differ from Unity's lossyScale.
		/// </summary>
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
			return _parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(_localRotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - _localPosition);
			return Divide(v, _localScale);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}
		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) _localRotation = _localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		/// <summary>
		/// Enumerates a copy of the child list taken at this call, so reparenting children during
		/// the loop does not change what is visited. Unity's enumerator reads the live children by
		/// index.
		/// </summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
		public bool IsChildOf(Transform parent) { for (Transform t = this; t != null; t = t._parent) if (t == parent) return true; return false; }
		public void DetachChildren() { foreach (Transform c in _children.ToArray()) c.SetParent(null, true); }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == _parent) return;
			if (parent != null && parent.IsChildOf(this)) { Debug.LogError("Can't make " + name + " a child of its own descendant."); return; }
			bool was = _gameObject.activeInHierarchy;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			if (_parent != null) _parent._children.Remove(this);
			_parent = parent;
			if (parent != null) parent._children.Add(this);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				_localScale = parent == null ? s : Divide(s, parent.lossyScale);
			}
			Engine.ActivationChanged(_gameObject, was);
		}

		// Each '/'-separated name is looked up among the direct children (active or not).
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t._children) if (c.name == part) { next = c; break; }
				if ((t = next) == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
