/*
 * A curve through control points given in the object's local space (Catmull-Rom), measured by
 * length. An iterator walks it by distance from its start (or from its end when reversed) and
 * gives the position and the unit tangent there, in world space once given the path's transform.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Samples the Catmull-Rom curve once, on first use, into a polyline whose running lengths answer
/// every later query. BuildSamples fills _samples and _distances together; PositionAt and TangentAt
/// find a stretch with SampleIndex and read it. Length is the last running length, so it also
/// builds. SplineIterator keeps a distance, turns it round when reversed and maps the local results
/// through an optional transform.
/// </summary>
public class BaseSpline : MonoBehaviour
{
	public class SplineIterator
	{
		private BaseSpline _spline;
		private bool _reverse;
		private float _offset = 0.0f;
		private Transform _transform = null;

		public SplineIterator(BaseSpline spline, bool reverse)
		{
			_spline = spline;
			_reverse = reverse;
		}

		public void SetOffset(float offset)
		{
			_offset = Mathf.Clamp(offset, 0.0f, _spline.Length);
		}

		public void SetTransform(Transform transform)
		{
			_transform = transform;
		}

		public void Reset()
		{
			_offset = 0.0f;
		}

		private float Distance
		{
			// Reversed, an offset of 2 on a curve of length 10 reads the curve at 8.
			get { return _reverse ? _spline.Length - _offset : _offset; }
		}

		public Vector3 GetPosition()
		{
			Vector3 local = _spline.PositionAt(Distance);
			return _transform != null ? _transform.TransformPoint(local) : local;
		}

		public Vector3 GetTangent()
		{
			Vector3 tangent = _spline.TangentAt(Distance);
			if (_reverse)
			{
				tangent = -tangent;
			}
			// The tangent is turned by the rotation only, then renormalised, while the position
			// above also takes scale and translation.
			return _transform != null ? (_transform.rotation * tangent).normalized : tangent;
		}
	}

	private const int SamplesPerSegment = 16;

	[SerializeField]
	private Vector3[] _points = new Vector3[0];

	/// <summary>
	/// Both lists grow together, so _distances[k] is the curve length from the first point up to
	/// _samples[k].
	/// </summary>
	private List<Vector3> _samples = null;
	private List<float> _distances = null;

	public float Length
	{
		get
		{
			BuildSamples();
			return _distances.Count > 0 ? _distances[_distances.Count - 1] : 0.0f;
		}
	}

	public SplineIterator GetIterator()
	{
		return new SplineIterator(this, false);
	}

	public SplineIterator GetReverseIterator()
	{
		return new SplineIterator(this, true);
	}

	private void BuildSamples()
	{
		if (_samples != null)
		{
			return;
		}
		_samples = new List<Vector3>();
		_distances = new List<float>();
		int count = _points.Length;
		if (count == 0)
		{
			return;
		}
		_samples.Add(_points[0]);
		_distances.Add(0.0f);
		for (int i = 0; i < count - 1; ++i)
		{
			// At the ends the missing neighbour is the end point itself; the curve still passes
			// through every control point, since t=0 gives p1 and t=1 gives p2.
			Vector3 p0 = _points[Mathf.Max(i - 1, 0)];
			Vector3 p1 = _points[i];
			Vector3 p2 = _points[i + 1];
			Vector3 p3 = _points[Mathf.Min(i + 2, count - 1)];
			// s starts at 1 because the segment's start is already the previous sample: 3 points
			// give 1 + 2*16 = 33 samples.
			for (int s = 1; s <= SamplesPerSegment; ++s)
			{
				float t = (float)s / SamplesPerSegment;
				Vector3 p = 0.5f * (2.0f * p1 + (p2 - p0) * t + (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3) * t * t + (3.0f * p1 - p0 - 3.0f * p2 + p3) * t * t * t);
				_distances.Add(_distances[_distances.Count - 1] + (p - _samples[_samples.Count - 1]).magnitude);
				_samples.Add(p);
			}
		}
	}

	// Index of the sample that starts the stretch holding the distance.
	private int SampleIndex(float distance)
	{
		int low = 0;
		// Looks for the last index whose running length is at most the distance, capped at Count-2
		// so i+1 stays valid; with lengths 0,1,2,3 and a distance of 1.5 it returns 1.
		int high = _distances.Count - 2;
		while (low < high)
		{
			int middle = (low + high + 1) / 2;
			if (_distances[middle] <= distance)
			{
				low = middle;
			}
			else
			{
				high = middle - 1;
			}
		}
		return low;
	}

	public Vector3 PositionAt(float distance)
	{
		BuildSamples();
		if (_samples.Count < 2)
		{
			return _samples.Count == 1 ? _samples[0] : Vector3.zero;
		}
		int i = SampleIndex(distance);
		float stretch = _distances[i + 1] - _distances[i];
		// Distances past either end land in the first or last stretch and are clamped there; a
		// zero-length stretch gives its start.
		float t = stretch > 0.0f ? Mathf.Clamp01((distance - _distances[i]) / stretch) : 0.0f;
		return Vector3.Lerp(_samples[i], _samples[i + 1], t);
	}

	public Vector3 TangentAt(float distance)
	{
		BuildSamples();
		if (_samples.Count < 2)
		{
			return Vector3.forward;
		}
		int i = SampleIndex(distance);
		Vector3 direction = _samples[i + 1] - _samples[i];
		// When repeated points leave the stretch with no length, the direction reaches to later
		// samples until one differs, else Vector3.forward.
		for (int j = i + 1; direction.sqrMagnitude <= 0.0f && j < _samples.Count - 1; ++j)
		{
			direction = _samples[j + 1] - _samples[i];
		}
		return direction.sqrMagnitude > 0.0f ? direction.normalized : Vector3.forward;
	}
}
