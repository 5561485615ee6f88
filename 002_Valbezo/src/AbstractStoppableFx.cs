/*
 * Base of the effects that can be started and stopped (SimpleFx). The end callback given to
 * StartFx or StopFx runs once, with the effect's GameObject, when the subclass reports the end
 * through OnEndFxEvent; fXEndEvent is raised on every end. When the scene exits, pending callbacks
 * are dropped, since what they would dispose into is going away.
 */
using System;
using UnityEngine;

public abstract class AbstractStoppableFx : MonoBehaviour
{
	private Action<GameObject> _onEndCallback;

	public event Action<GameObject> fXEndEvent;

	public abstract void StartFx();

	public abstract void StopFx();

	public void StartFx(Action<GameObject> onEnd)
	{
		_onEndCallback = onEnd;
		StartFx();
	}

	public void StopFx(Action<GameObject> onEnd)
	{
		_onEndCallback = onEnd;
		StopFx();
	}

	protected void OnEndFxEvent()
	{
		// Cleared before the call, so a callback may start the effect again with a new callback.
		Action<GameObject> callback = _onEndCallback;
		_onEndCallback = null;

		if(callback != null)
		{
			callback(gameObject);
		}
		if(fXEndEvent != null)
		{
			fXEndEvent(gameObject);
		}
	}

	protected void OnSceneWillExit()
	{
		_onEndCallback = null;
	}
}
