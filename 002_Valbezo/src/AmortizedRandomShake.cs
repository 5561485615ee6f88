/*
 * A camera shake: the camera is pushed toward random directions picked `frequency` times a second,
 * with an amplitude that rises to `scale` over `startDuration`, then fades as (1 - t)^amortizement
 * over `duration`. With a target and a fade distance, the shake weakens linearly with the distance
 * between the camera and the target, down to nothing at that distance. A looping shake holds its
 * full amplitude until StopFx, then fades the same way. Update returns the offset for the frame,
 * since the camera places itself again every frame before its effects are added.
 */
using UnityEngine;

public class AmortizedRandomShake : CameraFx
{
	private float _scale;
	private float _frequency;
	private float _duration;
	private float _amortizement;
	private float _startDuration;
	private float _cameraDistanceAmortizement;
	private Transform _target;
	private Transform _camera;
	private bool _loop;

	private float _time = 0.0f;
	private float _stopTime = -1.0f;
	private float _phase = 0.0f;
	private Vector3 _previousDirection = Vector3.zero;
	private Vector3 _nextDirection = Vector3.zero;
	private bool _finished = false;

	public AmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
		: this(scale, frequency, duration, amortizement, startDuration, 0.0f, null, null, false)
	{
	}

	public AmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform target, Transform camera)
		: this(scale, frequency, duration, amortizement, startDuration, cameraDistanceAmortizement, target, camera, false)
	{
	}

	public AmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform target, Transform camera, bool loop)
	{
		_scale = scale;
		_frequency = frequency;
		_duration = duration;
		_amortizement = amortizement;
		_startDuration = startDuration;
		_cameraDistanceAmortizement = cameraDistanceAmortizement;
		_target = target;
		_camera = camera;
		_loop = loop;
		_nextDirection = RandomDirection();
	}

	public override bool IsFinished
	{
		get { return _finished; }
	}

	/// <summary>
	/// A looping shake starts fading now; a single shake ends at once.
	/// </summary>
	public void StopFx()
	{
		if(_loop && _stopTime < 0.0f)
		{
			_stopTime = _time;
		}
		else if(!_loop)
		{
			_finished = true;
		}
	}

	public override Vector3 Update(float dt)
	{
		if(_finished)
		{
			return Vector3.zero;
		}
		_time += dt;

		float fadeTime = _loop ? (_stopTime < 0.0f ? 0.0f : _time - _stopTime) : Mathf.Max(0.0f, _time - _startDuration);
		float fadeRatio = _duration > 0.0f ? fadeTime / _duration : 1.0f;
		if(fadeRatio >= 1.0f)
		{
			_finished = true;
			return Vector3.zero;
		}

		float amplitude = _scale * Mathf.Pow(1.0f - fadeRatio, _amortizement);
		if(_startDuration > 0.0f)
		{
			amplitude *= Mathf.Clamp01(_time / _startDuration);
		}
		if(_cameraDistanceAmortizement > 0.0f && _target != null && _camera != null)
		{
			amplitude *= Mathf.Clamp01(1.0f - (_camera.position - _target.position).magnitude / _cameraDistanceAmortizement);
		}

		_phase += dt * _frequency;
		while(_phase >= 1.0f)
		{
			_phase -= 1.0f;
			_previousDirection = _nextDirection;
			_nextDirection = RandomDirection();
		}
		return Vector3.Lerp(_previousDirection, _nextDirection, _phase) * amplitude;
	}

	private static Vector3 RandomDirection()
	{
		return new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized;
	}
}
