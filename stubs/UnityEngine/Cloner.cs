// Stand-in for UnityEngine's Instantiate: serialized-field copy of objects and hierarchies (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly MethodInfo _memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Assembly _engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) return CloneAsset(original, map);

			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CopyTree(go, null, map, pairs);
			copy.name = go.name + "(Clone)";
			copy.transform.localPosition = place ? position : go.transform.position;
			copy.transform.localRotation = place ? rotation : go.transform.rotation;
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			var built = new List<Component>();
			foreach (var p in pairs) if (p.Value._pending) built.Add(p.Value);
			Engine.FinishBuild(built);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
			dst._activeSelf = src._activeSelf;
			Transform st = src.transform, dt = dst.transform;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			if (parent != null) { dt._parent = parent; parent._children.Add(dt); }
			map[src] = dst;
			map[st] = dt;
			foreach (Component c in src._components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._gameObject = dst;
				dst._components.Add(n);
				if (!dst._isAsset) { n._pending = true; Engine._live.Add(n); }
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st._children) CopyTree(child._gameObject, dt, map, pairs);
			return dst;
		}

		// A non-GameObject asset (Material, ScriptableObject...): a copy of its state under a new identity.
		static Object CloneAsset(Object original, Dictionary<object, object> map)
		{
			Type type = original.GetType();
			Object copy = type.Assembly == _engine ? (Object)_memberwise.Invoke(original, null) : (Object)Activator.CreateInstance(type, true);
			if (type.Assembly == _engine) copy.Track();
			map[original] = copy;
			CopyFields(original, copy, map);
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject) { Engine.Call(copy, "Awake"); Engine.Call(copy, "OnEnable"); }
			return copy;
		}

		// Script classes: the fields Unity serializes (public or [SerializeField], not [NonSerialized],
		// of a serializable type). Engine classes: all their state.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
			for (Type t = src.GetType(); t != null && t.Assembly != _engine || IsEngineLeaf(t); t = t.BaseType)
			{
				bool native = t.Assembly == _engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (native ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serialized(f)) continue;
					f.SetValue(dst, Convert(f.GetValue(src), f.FieldType, native, map, 0));
				}
			}
		}

		// Engine types whose own fields are copied (not the core bookkeeping of Object/Component/...).
		static bool IsEngineLeaf(Type t)
		{
			return t != null && t.Assembly == _engine && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
				&& t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform) && t != typeof(GameObject);
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType, true);
		}

		static bool SerializableType(Type t, bool containers)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine") return true;
			if (containers && t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
			if (containers && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0], false);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}

		static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// The copy of a field value: objects of the copied hierarchy remapped, other objects shared,
		// containers and serializable class objects copied (script fields never keep null, as in Unity).
		static object Convert(object v, Type fieldType, bool native, Dictionary<object, object> map, int depth)
		{
			if (v == null)
			{
				if (native || depth > 7) return null;
				if (fieldType == typeof(string)) return "";
				if (fieldType.IsArray) return Array.CreateInstance(fieldType.GetElementType(), 0);
				if (typeof(Object).IsAssignableFrom(fieldType) || fieldType.IsAbstract || fieldType.Namespace == "UnityEngine") return null;
				return Create(fieldType);
			}
			if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			// An object of an engine-namespace class that was already copied during this call is
			// reused here, so two fields that pointed at one such object share a single copy.
			// Unity's serializer stores these by value, so each field gets its own copy.
			if (map.TryGetValue(v, out object seen)) return seen;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				if (et.IsPrimitive || et.IsEnum) return a.Clone();
				Array na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Convert(a.GetValue(i), et, native, map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(Convert(e, et, native, map, depth + 1));
				return nl;
			}
			if (native && v is IDictionary d && t.IsGenericType)
			{
				var nd = (IDictionary)Activator.CreateInstance(t);
				Type[] args = t.GetGenericArguments();
				foreach (DictionaryEntry e in d) nd[Convert(e.Key, args[0], true, map, depth + 1)] = Convert(e.Value, args[1], true, map, depth + 1);
				return nd;
			}
			if (t.Namespace == "UnityEngine" || t.Assembly == _engine)
			{
				if (t.IsValueType) return v;
				object copy = _memberwise.Invoke(v, null);
				map[v] = copy;
				for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(Fields))
						if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(copy, Convert(f.GetValue(v), f.FieldType, true, map, depth + 1));
				return copy;
			}
			if (native || !SerializableType(t, false)) return v;
			if (depth > 7) return null;
			// The copy is made from the value's runtime type, so an object of a derived
			// serializable class stays derived. Unity's serializer has no polymorphism for such
			// classes: it would rebuild the object as the field's declared type and drop the
			// derived fields.
			object n = t.IsValueType ? v : Create(t);
			for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Fields))
					if (Serialized(f)) f.SetValue(n, Convert(f.GetValue(v), f.FieldType, false, map, depth + 1));
			return n;
		}
	}
}
