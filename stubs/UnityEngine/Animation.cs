// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and WrapMode: states play over their clip's length (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	// A blank clip: a name, a length in seconds, a frame rate and a wrap mode.
	public class AnimationClip : Object
	{
		float _length;
		float _frameRate = 60f;
		WrapMode _wrapMode = WrapMode.Default;

		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; _length = length; }

		public float length { get { return _length; } }
		public float frameRate { get { return _frameRate; } set { _frameRate = value; } }
		public WrapMode wrapMode { get { return _wrapMode; } set { _wrapMode = value; } }
	}

	public class AnimationState
	{
		readonly Animation _owner;
		readonly string _name;
		readonly AnimationClip _clip;
		bool _enabled;
		float _time;
		float _speed = 1f;
		float _weight;
		WrapMode _wrapMode;
		bool _fading;
		float _fadeFrom, _fadeTo, _fadeStart, _fadeLength;

		internal AnimationState(Animation owner, string name, AnimationClip clip, WrapMode wrapMode)
		{
			_owner = owner;
			_name = name;
			_clip = clip;
			_wrapMode = wrapMode;
		}

		public string name { get { return _name; } }
		public AnimationClip clip { get { return _clip; } }
		public float length { get { return _clip != null ? _clip.length : 0f; } }
		public bool enabled { get { _owner.Sync(); return _enabled; } set { _owner.Sync(); _enabled = value; } }
		public float time { get { _owner.Sync(); return _time; } set { _owner.Sync(); _time = value; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public float speed { get { _owner.Sync(); return _speed; } set { _owner.Sync(); _speed = value; } }
		public float weight { get { _owner.Sync(); return _weight; } set { _owner.Sync(); _weight = value; _fading = false; } }
		public WrapMode wrapMode { get { return _wrapMode; } set { _owner.Sync(); _wrapMode = value; } }

		internal bool Playing { get { return _enabled; } }
		internal void Start() { _enabled = true; _weight = 1f; _fading = false; }
		internal void Stop() { _enabled = false; _time = 0f; _fading = false; }

		internal void Fade(float to, float length, float now)
		{
			_fadeFrom = _weight;
			_fadeTo = to;
			_fadeStart = now;
			_fadeLength = length;
			_fading = true;
			Advance(0f, now);
		}

		// Moves the state on by dt seconds of game time: time at its speed, weight along a cross-fade;
		// a clip played once stops at its end, and a state faded out stops.
		internal void Advance(float dt, float now)
		{
			if (!_enabled) return;
			_time += dt * _speed;
			if (_fading)
			{
				float k = _fadeLength > 0f ? Mathf.Clamp01((now - _fadeStart) / _fadeLength) : 1f;
				_weight = Mathf.Lerp(_fadeFrom, _fadeTo, k);
				if (k >= 1f)
				{
					_fading = false;
					if (_fadeTo <= 0f) { Stop(); return; }
				}
			}
			if ((_wrapMode == WrapMode.Once || _wrapMode == WrapMode.Default) && (_time >= length || _time < 0f)) Stop();
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		AnimationClip _clip;
		List<AnimationClip> _clips = new List<AnimationClip>();
		WrapMode _wrapMode = WrapMode.Default;

		List<AnimationState> _states;
		float _lastSync;

		public AnimationClip clip { get { return _clip; } set { _clip = value; if (_states != null && value != null && Find(value.name) == null) AddClip(value, value.name); } }

		// Sets the wrap mode of the component and of all its states.
		public WrapMode wrapMode
		{
			get { return _wrapMode; }
			set { Sync(); _wrapMode = value; foreach (AnimationState s in States) s.wrapMode = value; }
		}

		public bool isPlaying { get { Sync(); foreach (AnimationState s in States) if (s.Playing) return true; return false; } }

		public AnimationState this[string name] { get { return Find(name); } }

		List<AnimationState> States
		{
			get
			{
				if (_states == null)
				{
					_states = new List<AnimationState>();
					_lastSync = Time.time;
					if (_clip != null && !_clips.Contains(_clip)) _clips.Add(_clip);
					foreach (AnimationClip c in _clips) if (c != null) AddState(c.name, c);
				}
				return _states;
			}
		}

		void AddState(string name, AnimationClip c)
		{
			_states.RemoveAll(s => s.name == name);
			_states.Add(new AnimationState(this, name, c, c.wrapMode != WrapMode.Default ? c.wrapMode : _wrapMode));
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState s in States) if (s.name == name) return s;
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			Sync();
			if (!_clips.Contains(clip)) _clips.Add(clip);
			AddState(newName, clip);
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }

		// Brings every state up to the current game time (nothing moves while the object is inactive).
		internal void Sync()
		{
			List<AnimationState> states = States;
			float now = Time.time;
			float dt = now - _lastSync;
			_lastSync = now;
			if (!enabled || !gameObject.activeInHierarchy) dt = 0f;
			foreach (AnimationState s in states) s.Advance(dt, now);
		}

		public bool Play() { return _clip != null && Play(_clip.name); }

		// Plays the state without rewinding it and stops the others.
		public bool Play(string animation)
		{
			Sync();
			AnimationState target = Find(animation);
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in States) if (s != target) s.Stop();
			target.Start();
			return true;
		}

		// Fades the state in and the others out over fadeLength seconds.
		public void CrossFade(string animation, float fadeLength)
		{
			Sync();
			AnimationState target = Find(animation);
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			float now = Time.time;
			foreach (AnimationState s in States)
			{
				if (s == target) continue;
				if (s.Playing) s.Fade(0f, fadeLength, now);
			}
			if (!target.Playing) { target.Start(); target.weight = 0f; }
			target.Fade(1f, fadeLength, now);
		}

		public bool IsPlaying(string name) { Sync(); AnimationState s = Find(name); return s != null && s.Playing; }

		public void Stop() { Sync(); foreach (AnimationState s in States) s.Stop(); }

		public void Stop(string name) { Sync(); AnimationState s = Find(name); if (s != null) s.Stop(); }

		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }

		// Applies the current states to the object; there are no poses to apply here.
		public void Sample() { Sync(); }
	}
}
