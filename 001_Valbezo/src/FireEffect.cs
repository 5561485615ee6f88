/*
 * A fire left on the ground (napalm): its effect plays at the position for `duration` seconds and
 * onTick is called every `tickInterval` seconds meanwhile (the owner damages what burns there).
 * Update is called by the owner each unpaused frame and returns true once the fire is out; the
 * effect is then stopped and, when it has ended, given back to its pool.
 */
using System;
using UnityEngine;

public class FireEffect
{
	public Vector3 position;

	private SimpleFx _fx;
	private Pool _pool;
	private float _duration;
	private float _tickInterval;
	private Action<FireEffect> _onTick;
	private float _elapsed = 0.0f;
	private float _sinceLastTick = 0.0f;

	public FireEffect(SimpleFx fx, Pool pool, Vector3 position, float duration, float tickInterval, Action<FireEffect> onTick)
	{
		this.position = position;
		_fx = fx;
		_pool = pool;
		_duration = duration;
		_tickInterval = tickInterval;
		_onTick = onTick;

		if(_fx != null)
		{
			_fx.transform.position = position;
			_fx.StartFx();
		}
	}

	public bool Update()
	{
		float dt = Time.deltaTime;
		_elapsed += dt;
		_sinceLastTick += dt;

		if(_elapsed <= _duration)
		{
			// A non-positive interval ticks once a frame.
			int ticks = _tickInterval > 0.0f ? Mathf.FloorToInt(_sinceLastTick / _tickInterval) : 1;
			_sinceLastTick = _tickInterval > 0.0f ? _sinceLastTick - ticks * _tickInterval : 0.0f;
			for(int i = 0; i < ticks && _onTick != null; ++i)
			{
				_onTick(this);
			}
		}

		if(_elapsed < _duration)
		{
			return false;
		}
		Pool pool = _pool;
		if(_fx != null && _fx.Playing)
		{
			_fx.StopFx((GameObject fx) => { if(pool != null) { pool.DisposeInstance(fx); } });
		}
		else if(_fx != null && pool != null)
		{
			pool.DisposeInstance(_fx.gameObject);
		}
		return true;
	}
}
