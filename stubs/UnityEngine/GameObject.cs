// Stand-in for UnityEngine's GameObject (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _isAsset, _keep;
		readonly Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_isAsset = Engine._assetMode > 0;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!_isAsset) Engine._objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>
		/// Any int is kept as the layer here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here; Unity rejects a tag not defined in the Tag
		/// Manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// An undefined tag just gives false here; Unity logs an error for it.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !_destroyed && _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (value == _activeSelf || _destroyed) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.ActivationChanged(this, was);
		}

		// Legacy accessors (Unity 4).
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = Engine.FindComponentType(className);
			if (t == null) Debug.LogError("AddComponent asking for invalid class name '" + className + "'");
			return t == null ? null : AddComponent(t);
		}
		public Component AddComponent(Type type)
		{
			if (_destroyed) return null;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			Engine.Register(c);
			if (!c._pending && !_isAsset && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in _components) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c; return null; }
		public Component GetComponent(string type) { Type t = Engine.FindComponentType(type); return t == null ? null : GetComponent(t); }
		public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return Typed(_components.Where(type.IsInstanceOfType), type); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Tree(includeInactive).OfType<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Typed(Tree(includeInactive).Where(type.IsInstanceOfType), type); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent)
				if (t._gameObject.activeInHierarchy) { T c = t._gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		// Components of this object and its descendants, depth first (inactive ones only when asked).
		IEnumerable<Component> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (Component c in _components.ToArray()) yield return c;
			foreach (Transform child in _transform._children.ToArray())
				foreach (Component c in child._gameObject.Tree(includeInactive)) yield return c;
		}

		static Component[] Typed(IEnumerable<Component> items, Type type)
		{
			List<Component> list = items.ToList();
			var arr = typeof(Component).IsAssignableFrom(type) ? (Component[])Array.CreateInstance(type, list.Count) : new Component[list.Count];
			list.CopyTo(arr);
			return arr;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = _transform; t != null; t = t._parent) any |= Engine.Send(t._gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object value)
		{
			bool any = Engine.Send(this, methodName, value);
			foreach (Transform child in _transform._children.ToArray()) any |= child._gameObject.Broadcast(methodName, value);
			return any;
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			string rest = string.Join("/", parts.Skip(1));
			foreach (GameObject go in Engine._objects.ToArray())
			{
				if (go._destroyed || go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go._transform._parent != null)) continue;
				if (rest.Length == 0) return go;
				Transform t = go._transform.Find(rest);
				if (t != null && t._gameObject.activeInHierarchy) return t._gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, unlike Unity, which throws.
			return Engine._objects.Where(go => !go._destroyed && go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
