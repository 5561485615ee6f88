// Stand-in for UnityEngine's Object (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		static int _pruneAt = 1024;
		static readonly List<WeakReference<Object>> _all = new List<WeakReference<Object>>();
		int _id;
		string _name = "";
		internal bool _destroyed;

		public Object() { Track(); }

		// Gives a member-wise copy its own identity.
		internal void Track()
		{
			_id = ++_nextId;
			_destroyed = false;
			if (_all.Count >= _pruneAt)
			{
				_all.RemoveAll(w => !w.TryGetTarget(out Object o) || o._destroyed);
				_pruneAt = Math.Max(1024, _all.Count * 2);
			}
			_all.Add(new WeakReference<Object>(this));
		}

		// Every live object, scene or asset, active or not.
		internal static IEnumerable<Object> All()
		{
			foreach (var w in _all.ToArray())
				if (w.TryGetTarget(out Object o) && !o._destroyed) yield return o;
		}

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return _id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return (object)o == null || o._destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
			if (!IsNull(go)) go.transform.root.gameObject._keep = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Unity documents no order, but gives the most recently loaded or created match: the scene's own object before one
		// kept from an earlier scene (the game's FindObjectOfType(UIRoot) calls, made while the kept loading screen shows, rely on it).
		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[found.Length - 1] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		// Active scene objects of the type (components of active GameObjects), or loaded assets for other types.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type == typeof(Object))
			{
				foreach (GameObject go in Engine._objects)
				{
					if (go._destroyed || !go.activeInHierarchy) continue;
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (Component c in go._components) if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			else
				foreach (Object o in All()) if (type.IsInstanceOfType(o)) found.Add(o);
			return TypedArray(found, type);
		}

		internal static Object[] TypedArray(List<Object> list, Type type)
		{
			Object[] arr = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, list.Count) : new Object[list.Count];
			for (int i = 0; i < arr.Length; i++) arr[i] = list[i];
			return arr;
		}
	}
}
