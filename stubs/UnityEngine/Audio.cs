// Stand-in for UnityEngine's AudioClip and AudioSource: nothing is heard, a source plays for its clip's length (engine not available here).
namespace UnityEngine
{
	// A blank clip: a name and a length in seconds.
	public class AudioClip : Object
	{
		float _length;

		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; _length = length; }

		public float length { get { return _length; } }
	}

	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		float _volume = 1f;
		float _pitch = 1f;
		bool _loop;

		bool _playing;
		bool _paused;
		float _position;
		float _lastSync;

		public AudioClip clip { get { return _clip; } set { _clip = value; } }
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		public float pitch { get { return _pitch; } set { Sync(); _pitch = value; } }
		public bool loop { get { return _loop; } set { Sync(); _loop = value; } }
		public bool isPlaying { get { Sync(); return _playing && !_paused; } }
		public float time { get { Sync(); return _position; } set { Sync(); _position = value; } }

		bool Active { get { return enabled && gameObject.activeInHierarchy; } }

		// Advances the play position to now (at the pitch rate); a clip that is not looped ends at its length.
		void Sync()
		{
			float now = Time.time;
			if (_playing && !Active) Stop();
			if (_playing && !_paused && _clip != null)
			{
				_position += (now - _lastSync) * Mathf.Abs(_pitch);
				float len = _clip.length;
				if (_position >= len)
				{
					if (_loop && len > 0f) _position %= len;
					else if (!_loop) { _playing = false; _position = 0f; }
				}
			}
			_lastSync = now;
		}

		// Plays the clip from the start, or resumes it when paused.
		public void Play()
		{
			Sync();
			if (!Active)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (_clip == null) return;
			if (!_paused) _position = 0f;
			_playing = true;
			_paused = false;
		}

		// Disabling the source or its object stops it.
		void OnDisable() { Stop(); }

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_position = 0f;
			_lastSync = Time.time;
		}

		public void Pause()
		{
			Sync();
			if (_playing) _paused = true;
		}
	}
}
