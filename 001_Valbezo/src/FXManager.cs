/*
 * The scene's pool of short visual effects (muzzle flashes, impacts) and enemy projectiles. An
 * effect is taken from the pool of its prefab, shown for its duration (its particle system's, or
 * a default) and given back; a projectile flies in a straight line at its speed and calls back on
 * arrival. Nothing moves or ends while the game is paused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs timed effects and enemy projectiles as entries in one list that Update counts down when not
/// paused. Take draws an instance from a per-prefab pool made on first use; PlayFx times the entry
/// by its particles, LaunchProjectile by its flight, with an arrival callback. When an entry runs
/// out, its instance goes back to its pool and a projectile's callback gets the target point.
/// </summary>
public class FXManager : MonoBehaviour
{
	private class ActiveFx
	{
		public GameObject instance;
		public Pool pool;
		/// <summary>
		/// Seconds left; for a projectile it starts at flightTime and also places the instance.
		/// </summary>
		public float timeLeft;
		public Vector3 from;
		public Vector3 to;
		public float flightTime;
		public Action<Vector3> onArrival;
	}

	[SerializeField]
	private float _defaultFxDuration = 1.0f;

	private static InGameScene.InGameSceneAccessor _accessor = null;

	private Dictionary<GameObject, Pool> _pools = new Dictionary<GameObject, Pool>();
	private List<ActiveFx> _activeFx = new List<ActiveFx>();

	public static FXManager Instance
	{
		get { return _accessor == null ? null : _accessor.InGameSceneInstance.FXManagerInstance; }
	}

	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.FXManagerInstance = this;
	}

	void OnDestroy()
	{
		if (_accessor != null)
		{
			_accessor.DismissAccessor();
		}
		_accessor = null;
	}

	public GameObject PlayFx(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		ActiveFx fx = Take(prefab, position, rotation);
		if (fx == null)
		{
			return null;
		}
		ParticleSystem particles = fx.instance.GetComponentInChildren<ParticleSystem>();
		// Particles with a duration of 1.5 keep the instance 1.5 seconds; without particles,
		// _defaultFxDuration is used.
		fx.timeLeft = particles != null && particles.duration > 0.0f ? particles.duration : _defaultFxDuration;
		if (particles != null)
		{
			particles.Play();
		}
		return fx.instance;
	}

	public void LaunchProjectile(GameObject prefab, Vector3 from, Vector3 to, float speed, Action<Vector3> onArrival)
	{
		ActiveFx fx = Take(prefab, from, Quaternion.LookRotation(to - from == Vector3.zero ? Vector3.forward : to - from));
		if (fx == null)
		{
			// With no prefab or no free instance, an entry without an object still times the
			// flight, so the arrival callback still runs.
			fx = new ActiveFx();
			_activeFx.Add(fx);
		}
		fx.from = from;
		fx.to = to;
		// A 20-unit flight at speed 10 takes 2 seconds; a speed of 0 or less arrives on the next
		// unpaused Update.
		fx.flightTime = speed > 0.0f ? (to - from).magnitude / speed : 0.0f;
		fx.timeLeft = fx.flightTime;
		fx.onArrival = onArrival;
	}

	private ActiveFx Take(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab == null)
		{
			return null;
		}
		Pool pool;
		if (!_pools.TryGetValue(prefab, out pool))
		{
			pool = new Pool();
			pool.Prefab = prefab;
			pool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
			_pools[prefab] = pool;
		}
		GameObject instance = pool.GetInstance();
		if (instance == null)
		{
			return null;
		}
		instance.transform.position = position;
		instance.transform.rotation = rotation;
		ActiveFx fx = new ActiveFx();
		fx.instance = instance;
		fx.pool = pool;
		_activeFx.Add(fx);
		return fx;
	}

	void Update()
	{
		if (InGameScene.Paused)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		// A copy is walked because entries are removed here and arrival callbacks can add new ones
		// through PlayFx.
		foreach (ActiveFx fx in _activeFx.ToArray())
		{
			fx.timeLeft -= deltaTime;
			if (fx.onArrival != null && fx.instance != null && fx.flightTime > 0.0f)
			{
				// The ratio runs from 1 to 0, taking the instance from the launch point to the
				// target.
				fx.instance.transform.position = Vector3.Lerp(fx.to, fx.from, Mathf.Clamp01(fx.timeLeft / fx.flightTime));
			}
			if (fx.timeLeft > 0.0f)
			{
				continue;
			}
			_activeFx.Remove(fx);
			if (fx.pool != null && fx.instance != null)
			{
				// The projectile object is returned to its pool before the callback runs.
				fx.pool.DisposeInstance(fx.instance);
			}
			if (fx.onArrival != null)
			{
				fx.onArrival(fx.to);
			}
		}
	}
}
