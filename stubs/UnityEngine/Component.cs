// Stand-in for UnityEngine's Component and Behaviour (engine not available here).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;
		// Lifecycle: Awake sent, OnEnable sent (OnDisable owed), Start sent, waiting for the end of a build.
		internal bool _awoken, _enabledSent, _started, _pending;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }
		internal virtual bool EnabledFlag { get { return true; } }

		// Legacy accessors (Unity 4).
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		internal override bool EnabledFlag { get { return _enabled; } }

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_pending || !_awoken || _destroyed || !gameObject.activeInHierarchy) return;
				if (value && !_enabledSent) { _enabledSent = true; Engine.Call(this, "OnEnable"); }
				else if (!value && _enabledSent) { _enabledSent = false; Engine.Call(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && !_destroyed && gameObject.activeInHierarchy; } }
	}
}
