/*
 * Base of the projectiles (PowerProjectileDirectionnal, PowerProjectileDirectionnalWithRotation,
 * PowerProjectileParabolic). StartFx may take two callbacks, each called once with the projectile's
 * GameObject: onHit when the subclass reports the impact (OnHitFxEvent), onEnd when it reports the
 * end of its flight (OnEndFxEvent). When the scene exits, pending callbacks are dropped.
 */
using System;
using UnityEngine;

public abstract class AbstractProjectileFx : MonoBehaviour
{
	private Action<GameObject> _onEndCallback;
	private Action<GameObject> _onHitCallback;

	public abstract void StartFx();

	public void StartFx(Action<GameObject> onEnd)
	{
		StartFx(onEnd, null);
	}

	public void StartFx(Action<GameObject> onEnd, Action<GameObject> onHit)
	{
		_onEndCallback = onEnd;
		_onHitCallback = onHit;
		StartFx();
	}

	protected void OnHitFxEvent()
	{
		Action<GameObject> callback = _onHitCallback;
		_onHitCallback = null;
		if(callback != null)
		{
			callback(gameObject);
		}
	}

	protected void OnEndFxEvent()
	{
		Action<GameObject> callback = _onEndCallback;
		_onEndCallback = null;
		if(callback != null)
		{
			callback(gameObject);
		}
	}

	protected void OnSceneWillExit()
	{
		_onEndCallback = null;
		_onHitCallback = null;
	}
}
