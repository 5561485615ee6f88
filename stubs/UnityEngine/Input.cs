// Stand-in for UnityEngine's Input: the state the host sets through Engine, sampled once per frame (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Vector2[] _wantTouches = new Vector2[0];
		internal static Vector2 _mouse;
		internal static readonly bool[] _mouseHeld = new bool[3];
		internal static readonly HashSet<string> _pulse = new HashSet<string>();
		internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static HashSet<string> _now = new HashSet<string>(), _prev = new HashSet<string>();
		static readonly bool[] _mouseNow = new bool[3], _mousePrev = new bool[3];
		static Touch[] _touches = new Touch[0];
		static readonly List<Vector2> _fingers = new List<Vector2>();

		internal static void BeginFrame()
		{
			_prev = _now;
			_now = new HashSet<string>(_pulse);
			_pulse.Clear();
			_mouseNow.CopyTo(_mousePrev, 0);
			_mouseHeld.CopyTo(_mouseNow, 0);
			var touches = new List<Touch>();
			for (int i = 0; i < System.Math.Max(_wantTouches.Length, _fingers.Count); i++)
			{
				bool had = i < _fingers.Count, has = i < _wantTouches.Length;
				Vector2 pos = has ? _wantTouches[i] : _fingers[i];
				Vector2 delta = had && has ? pos - _fingers[i] : Vector2.zero;
				TouchPhase phase = !had ? TouchPhase.Began : !has ? TouchPhase.Ended : delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
				// tapCount is always 1 here; Unity counts quick successive taps.
				touches.Add(new Touch { fingerId = i, position = pos, deltaPosition = delta, deltaTime = Time.deltaTime, tapCount = 1, phase = phase });
			}
			_touches = touches.ToArray();
			// As a mobile player simulates the mouse with touches: the first finger is the pointer, one button per finger down.
			int down = touches.FindAll(t => t.phase != TouchPhase.Ended).Count;
			if (_touches.Length > 0)
			{
				_mouse = _touches[0].position;
				for (int b = 0; b < 3; b++) _mouseNow[b] = _mouseHeld[b] || down > b;
			}
			_fingers.Clear();
			_fingers.AddRange(_wantTouches);
		}

		internal static void Reset()
		{
			_wantTouches = new Vector2[0];
			_touches = new Touch[0];
			_fingers.Clear();
			_mouse = Vector2.zero;
			System.Array.Clear(_mouseHeld, 0, 3);
			System.Array.Clear(_mouseNow, 0, 3);
			System.Array.Clear(_mousePrev, 0, 3);
			_pulse.Clear();
			_now.Clear();
			_prev.Clear();
			_axes.Clear();
		}

		public static Vector3 mousePosition { get { return _mouse; } }
		public static bool GetMouseButton(int button) { return _mouseNow[button]; }
		public static bool GetMouseButtonDown(int button) { return _mouseNow[button] && !_mousePrev[button]; }
		public static bool GetMouseButtonUp(int button) { return !_mouseNow[button] && _mousePrev[button]; }

		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		/// <summary>
		/// A key pressed through the host counts as down only for the next frame unless it is
		/// pressed again; in Unity GetKey stays true for as long as the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return _now.Contains(key.ToString()); }
		public static bool GetKeyDown(KeyCode key) { return _now.Contains(key.ToString()) && !_prev.Contains(key.ToString()); }
		public static bool GetKeyUp(KeyCode key) { return !_now.Contains(key.ToString()) && _prev.Contains(key.ToString()); }
		public static bool GetButton(string buttonName) { return _now.Contains("button:" + buttonName); }
		public static bool GetButtonUp(string buttonName) { return !GetButton(buttonName) && _prev.Contains("button:" + buttonName); }

		/// No game controller is plugged into this host.
		public static string[] GetJoystickNames() { return new string[0]; }

		/// The axis value the host set (0 when idle).
		public static float GetAxis(string axisName) { return _axes.TryGetValue(axisName, out float v) ? v : 0f; }
	}
}
