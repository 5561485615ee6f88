// Stand-in for UnityEngine's AnimationCurve and Keyframe (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// Keys sorted by time; Evaluate interpolates with Hermite tangents and clamps outside the keys.
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) { if (keys != null) foreach (Keyframe k in keys) AddKey(k); }

		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set { _keys.Clear(); if (value != null) foreach (Keyframe k in value) AddKey(k); }
		}

		public int length { get { return _keys.Count; } }
		public Keyframe this[int index] { get { return _keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < _keys.Count && _keys[i].time < key.time) i++;
			if (i < _keys.Count && _keys[i].time == key.time) return -1;
			_keys.Insert(i, key);
			return i;
		}

		public float Evaluate(float time)
		{
			int n = _keys.Count;
			if (n == 0) return 0f;
			// Outside the keys the value is always held at the first or last key, because this
			// stub has no preWrapMode or postWrapMode; Unity's curve reads those wrap modes and
			// can also loop or ping-pong.
			if (time <= _keys[0].time) return _keys[0].value;
			if (time >= _keys[n - 1].time) return _keys[n - 1].value;
			int i = 1;
			while (_keys[i].time < time) i++;
			Keyframe a = _keys[i - 1], b = _keys[i];
			float dt = b.time - a.time;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
				+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}
}
