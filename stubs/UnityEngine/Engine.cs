// Stand-in only: the engine's player loop, scenes, messages and host-side controls (used by Host and tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<Component> _live = new List<Component>();
		internal static List<Component> _building;
		internal static int _assetMode;
		internal static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> _toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<KeyValuePair<int, AsyncOperation>> _loads = new List<KeyValuePair<int, AsyncOperation>>();
		static readonly List<AsyncOperation> _loadsDone = new List<AsyncOperation>();
		internal static readonly List<string> _folders = new List<string>();
		internal static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>();
		internal static int _levelIndex;
		internal static string _levelName = "";
		static bool _quitSent;

		internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; public int frame; }

		/// Set once Application.Quit was called (OnApplicationQuit is sent at the end of that frame).
		public static bool QuitRequested { get; internal set; }
		/// Errors and exceptions logged so far (Debug.LogError/LogException, failed messages).
		public static int ErrorCount { get; internal set; }

		// ---------------- player loop ----------------

		/// One frame: Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end-of-frame coroutines,
		/// deferred Destroy, pending level loads, OnApplicationQuit after Application.Quit.
		public static void Frame(float seconds = 1f / 30f)
		{
			Time.Advance(seconds);
			Input.BeginFrame();
			foreach (AsyncOperation op in _loadsDone) op._done = true;
			_loadsDone.Clear();
			foreach (Component c in _live.ToArray())
				if (!c._started && c._awoken && Runs(c)) { c._started = true; Call(c, "Start"); }
			Phase("Update");
			Coroutines.Run(false);
			foreach (Invocation i in _invokes.ToArray())
			{
				if (Object.IsNull(i.owner)) { _invokes.Remove(i); continue; }
				if (Time.time < i.at || Time.frameCount <= i.frame || !_invokes.Contains(i)) continue;
				if (i.rate > 0f) i.at += i.rate; else _invokes.Remove(i);
				Call(i.owner, i.method);
			}
			Phase("LateUpdate");
			Phase("OnGUI");
			Coroutines.Run(true);
			foreach (var d in _toDestroy.ToArray())
				if (Time.time >= d.Value) { _toDestroy.Remove(d); DestroyNow(d.Key); }
			while (_loads.Count > 0)
			{
				var load = _loads[0];
				_loads.RemoveAt(0);
				LoadNow(load.Key, true);
				if (load.Value != null) _loadsDone.Add(load.Value);
			}
			if (QuitRequested && !_quitSent)
			{
				_quitSent = true;
				foreach (Component c in _live.ToArray()) if (!c._destroyed) Call(c, "OnApplicationQuit");
			}
			_objects.RemoveAll(g => g._destroyed);
			_live.RemoveAll(c => c._destroyed);
		}

		/// Frames of 1/30 s for that long.
		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Round(seconds * 30f));
			for (int i = 0; i < n; i++) Frame();
		}

		static bool Runs(Component c) { return !c._destroyed && !c._pending && c.EnabledFlag && c._gameObject.activeInHierarchy; }

		static void Phase(string message)
		{
			foreach (Component c in _live.ToArray()) if (c._started && Runs(c)) Call(c, message);
		}

		/// Destroys every object and clears the engine's state (time, input, loads, coroutines, quit);
		/// registered scenes, resources folders and resources stay.
		public static void Reset()
		{
			_building = null;
			_assetMode = 0;
			foreach (GameObject go in _objects.ToArray()) if (!go._destroyed && go.transform._parent == null) DestroyNow(go);
			_objects.Clear();
			_live.Clear();
			_invokes.Clear();
			_toDestroy.Clear();
			_loads.Clear();
			_loadsDone.Clear();
			Coroutines._running.Clear();
			Resources._cache.Clear();
			_levelIndex = 0;
			_levelName = "";
			QuitRequested = _quitSent = false;
			ErrorCount = 0;
			Time.Reset();
			Input.Reset();
			Screen.SetResolution(1280, 720, true);
		}

		// ---------------- building scenes and prefabs ----------------

		/// Runs builder as a scene load does: objects made inside get Awake/OnEnable only when it returns,
		/// after their fields are set.
		public static void Build(Action builder)
		{
			List<Component> outer = _building, mine = _building = new List<Component>();
			try { builder(); }
			finally { _building = outer; FinishBuild(mine); }
		}

		internal static void FinishBuild(List<Component> built)
		{
			if (_building != null) { _building.AddRange(built); return; }
			foreach (Component c in built) c._pending = false;
			foreach (Component c in built)
				if (!c._destroyed && !c._gameObject._isAsset && c._gameObject.activeInHierarchy) Wake(c);
		}

		/// Objects made inside builder are assets (prefabs): out of the scene, no messages, kept across loads.
		public static T CreatePrefab<T>(Func<T> builder) where T : Object
		{
			_assetMode++;
			try { return builder(); }
			finally { _assetMode--; }
		}

		/// Adds a level to the build list (its index is the registration order); a known name gets the new builder.
		public static void RegisterScene(string name, Action builder)
		{
			int i = _scenes.FindIndex(s => s.Key == name);
			if (i >= 0) _scenes[i] = new KeyValuePair<string, Action>(name, builder);
			else _scenes.Add(new KeyValuePair<string, Action>(name, builder));
		}

		/// Loads the first level at once, as the player does at start-up (no OnLevelWasLoaded).
		public static void StartScene(string name)
		{
			int i = SceneIndex(name);
			if (i >= 0) LoadNow(i, false);
		}

		internal static int SceneIndex(string name)
		{
			int i = _scenes.FindIndex(s => s.Key == name);
			if (i < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return i;
		}

		internal static AsyncOperation QueueLoad(int index, bool async)
		{
			if (index < 0 || index >= _scenes.Count)
			{
				if (index >= 0) Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = async ? new AsyncOperation() : null;
			_loads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
			return op;
		}

		internal static bool IsLoading { get { return _loads.Count > 0 || _loadsDone.Count > 0; } }

		static void LoadNow(int index, bool notify)
		{
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && go.transform._parent == null && !go._keep) DestroyNow(go);
			_levelIndex = index;
			_levelName = _scenes[index].Key;
			Build(_scenes[index].Value);
			if (notify)
				foreach (Component c in _live.ToArray())
					if (c is MonoBehaviour && !c._destroyed && c._gameObject.activeInHierarchy) CallWith(c, "OnLevelWasLoaded", index, out bool _);
		}

		// ---------------- resources ----------------

		/// A folder searched by Resources.Load for text assets (path.* files).
		public static void AddResourcesFolder(string path) { if (!_folders.Contains(path)) _folders.Add(path); }
		/// What Resources.Load(path) returns (a prefab, a ScriptableObject, a texture...).
		public static void RegisterResource(string path, Object asset) { _resources[path.Replace('\\', '/').Trim('/')] = asset; }

		// ---------------- input and platform ----------------

		/// Fingers down at these screen points: new fingers Began, existing ones Moved/Stationary; missing ones Ended.
		public static void SetTouches(params Vector2[] positions) { Input._wantTouches = positions ?? new Vector2[0]; }
		public static void ReleaseTouches() { SetTouches(); }
		public static void SetMousePosition(Vector2 position) { Input._mouse = position; }
		public static void SetMouseButton(int button, bool down) { Input._mouseHeld[button] = down; }
		/// The key is down during the next frame (GetKeyDown/GetKey), then released (GetKeyUp).
		public static void PressKey(KeyCode key) { Input._pulse.Add(key.ToString()); }
		/// The input-manager button is down during the next frame, then released.
		public static void PressButton(string name) { Input._pulse.Add("button:" + name); }
		public static void SetAxis(string name, float value) { Input._axes[name] = value; }
		/// Sends OnApplicationPause(paused) to every active script, as when the app goes to the background.
		public static void SendApplicationPause(bool paused)
		{
			foreach (Component c in _live.ToArray())
				if (c is MonoBehaviour && !c._destroyed && c._gameObject.activeInHierarchy) CallWith(c, "OnApplicationPause", paused, out bool _);
		}

		// ---------------- objects ----------------

		internal static void Register(Component c)
		{
			if (c._gameObject._isAsset) return;
			_live.Add(c);
			if (_building != null) { c._pending = true; _building.Add(c); }
		}

		internal static void Wake(Component c)
		{
			if (!c._awoken) { c._awoken = true; Call(c, "Awake"); }
			if (!c._destroyed && !c._enabledSent && c.EnabledFlag && c._gameObject.activeInHierarchy) { c._enabledSent = true; Call(c, "OnEnable"); }
		}

		internal static void ActivationChanged(GameObject go, bool was)
		{
			if (go._isAsset || go.activeInHierarchy == was) return;
			if (was) Deactivate(go); else Activate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) if (!c._pending && !c._destroyed && go.activeInHierarchy) Wake(c);
			foreach (Transform t in go.transform._children.ToArray()) if (t._gameObject._activeSelf) Activate(t._gameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				if (c._enabledSent) { c._enabledSent = false; Call(c, "OnDisable"); }
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			}
			foreach (Transform t in go.transform._children.ToArray()) if (t._gameObject._activeSelf) Deactivate(t._gameObject);
		}

		internal static void ScheduleDestroy(Object obj, float t) { _toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				if (go._isAsset && _assetMode == 0) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
				Transform p = go.transform._parent;
				Teardown(go);
				if (p != null) p._children.Remove(go.transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				Teardown(c);
				c._gameObject._components.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject) { Call(obj, "OnDisable"); Call(obj, "OnDestroy"); }
				obj._destroyed = true;
			}
		}

		static void Teardown(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) if (!c._destroyed) Teardown(c);
			foreach (Transform t in go.transform._children.ToArray()) Teardown(t._gameObject);
			go._destroyed = true;
		}

		static void Teardown(Component c)
		{
			if (c._enabledSent) { c._enabledSent = false; Call(c, "OnDisable"); }
			if (c._awoken) Call(c, "OnDestroy");
			c._destroyed = true;
		}

		// ---------------- messages ----------------

		static readonly Dictionary<(Type, string, Type), MethodInfo> _methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();

		// The method named `name` declared on the type or a base type (any visibility) that takes `arg`
		// (or nothing when arg is null), else one that takes no parameter.
		static MethodInfo Find(Type type, string name, object arg)
		{
			var key = (type, name, arg == null ? null : arg.GetType());
			if (_methods.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo none = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					else if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { found = m; break; }
				}
			if (arg == null || found == null) found = none ?? found;
			return _methods[key] = found;
		}

		/// Calls the parameterless message on obj if its class has it (exceptions are logged).
		internal static void Call(Object obj, string name) { CallWith(obj, name, null, out bool _); }

		/// Calls the message with arg (or without when the method takes none); a returned IEnumerator runs as a coroutine.
		internal static void CallWith(Object obj, string name, object arg, out bool found)
		{
			if (Invoke(obj, name, arg, out found) is IEnumerator routine && obj is MonoBehaviour mb && !mb._destroyed)
				Coroutines.Start(mb, routine, name);
		}

		internal static object Invoke(Object obj, string name, object arg, out bool found)
		{
			MethodInfo m = Find(obj.GetType(), name, arg);
			found = m != null;
			if (m == null) return null;
			try { return m.Invoke(obj, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		/// SendMessage: every script of an active object that has the method; true when one had it.
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (go._destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour && !c._destroyed) { CallWith(c, name, arg, out bool f); any |= f; }
			return any;
		}

		internal static Type FindComponentType(string name)
		{
			if (_typesByName.TryGetValue(name, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				found = types.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
				if (found != null) break;
			}
			return _typesByName[name] = found;
		}
	}
}
