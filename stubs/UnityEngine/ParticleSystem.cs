// Stand-in for UnityEngine's ParticleSystem (Unity 4 API): no particles are drawn, the system emits for its
// duration and its particles live startLifetime seconds (engine not available here).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float _duration = 5f;
		bool _loop = true;
		float _startLifetime = 5f;
		float _playbackSpeed = 1f;
		bool _enableEmission = true;

		bool _playing;
		float _time;
		float _lastEmission = float.NegativeInfinity;
		float _lastSync;

		public float duration { get { return _duration; } }
		public bool loop { get { return _loop; } set { Sync(); _loop = value; } }
		public float startLifetime { get { return _startLifetime; } set { Sync(); _startLifetime = value; } }
		public float playbackSpeed { get { return _playbackSpeed; } set { Sync(); _playbackSpeed = value; } }
		public bool enableEmission { get { return _enableEmission; } set { Sync(); _enableEmission = value; } }
		public bool isPlaying { get { Sync(); return _playing; } }

		// Playback position in the current cycle.
		public float time
		{
			get { Sync(); return _loop && _duration > 0f ? _time % _duration : Mathf.Min(_time, _duration); }
			set { Sync(); _lastEmission -= _time - value; _time = value; }
		}

		bool Emitting { get { return _playing && _enableEmission && (_loop || _time < _duration); } }
		bool HasParticles { get { return _time < _lastEmission + _startLifetime; } }

		// Advances the system's clock to now at playbackSpeed; a system that is not looped stops once
		// its duration is over and its last particles have died.
		void Sync()
		{
			float now = Time.time;
			float dt = (now - _lastSync) * _playbackSpeed;
			_lastSync = now;
			if (!gameObject.activeInHierarchy || dt <= 0f || !(_playing || HasParticles)) return;
			bool emitting = Emitting;
			_time += dt;
			if (emitting) _lastEmission = _loop ? _time : Mathf.Min(_time, _duration);
			if (_playing && !_loop && _time >= _duration && !HasParticles) _playing = false;
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				if (ps._playing) continue;
				ps._lastEmission -= ps._time;
				ps._time = 0f;
				ps._playing = true;
				if (ps._enableEmission) ps._lastEmission = 0f;
			}
		}

		// Stops emitting; the particles already out live on.
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) { ps.Sync(); ps._playing = false; }
		}

		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) { ps.Sync(); ps._lastEmission = float.NegativeInfinity; }
		}

		// Playing, or some particles still alive.
		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) { ps.Sync(); if (ps.Emitting || ps.HasParticles) return true; }
			return false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}
	}
}
