/*
 * Runs countdown callback timers and raises a periodic OnTimeElapsed event from one MonoBehaviour.
 * Both run on frame time multiplied by a factor read from build configuration in Start. The timer
 * list and the factor are static, so all instances share them, and Instance creates a host game
 * object on first access.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ValbezoTimer
{
	public float Counter;
	public float InitialLength;
	public Action<ValbezoTimer> CallBack;
}

public class ValbezoGlobalTimeManager : MonoBehaviour 
{


	private static ValbezoGlobalTimeManager _instance = null;
	public  static ValbezoGlobalTimeManager Instance
	{
		get
		{
			if(_instance == null)
			{
				var go = new GameObject("ValbezoGlobalTimeManager");
				_instance = go.AddComponent<ValbezoGlobalTimeManager>();
			}
			return _instance;
		}
	}

	private float _nTimerCount = 0;
	[SerializeField] private int _nTimeEventDelay = 1;
	private static List<ValbezoTimer> _TimerList = new List<ValbezoTimer>();
	private static float _fTimeFactor = 1;

	public static event Action<int> OnTimeElapsed;

	public float TimeFactor
	{
		get { return _fTimeFactor; }
	}

	private bool CanAddTime()
	{
		return true;
	}

	private void Start()
	{
		_nTimerCount = 0;

		string val = Valbezo.PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.timeFactor");
		if(val != null && val != string.Empty ) _fTimeFactor = float.Parse(val);
	}

	private void Update () 
	{
		if (CanAddTime() == true)
		{
			float fDeltaTime = Time.deltaTime * _fTimeFactor;
			_nTimerCount += fDeltaTime;

			// The remainder carries over, and at most one event fires per frame. With delay 1,
			// factor 2 and a 0.6 s frame, the count reaches 1.2, fires once and keeps 0.2.
			if(_nTimerCount > _nTimeEventDelay)
			{
				if(OnTimeElapsed != null ) OnTimeElapsed(_nTimeEventDelay);
				_nTimerCount -= _nTimeEventDelay;
			}

			// Looping over a copy lets callbacks start or stop timers. The Contains check skips
			// timers removed earlier in the same pass, and timers added during the pass start
			// counting next frame.
			foreach(var item in _TimerList.ToArray())
			{
				if(!_TimerList.Contains(item)) continue;
				item.Counter -= fDeltaTime;
				// A timer started with zero or negative length fires on the next Update, and its
				// callback receives the timer itself.
				if( item.Counter <= 0)
				{
					if(item.CallBack!= null )
						item.CallBack(item);
					_TimerList.Remove(item);
				}
			}
		}
	}


	public ValbezoTimer StartTimer(float length, Action<ValbezoTimer> callback)
	{
		ValbezoTimer timer = new ValbezoTimer();
		timer.Counter = length;
		timer.CallBack = callback;
		timer.InitialLength = length;
		_TimerList.Add(timer);
		return timer; 
	}

	public ValbezoTimer StartTimer(float length, Action callback)
	{
		ValbezoTimer timer = new ValbezoTimer();
		timer.Counter = length;
		timer.CallBack = (obj)=>callback();
		timer.InitialLength = length;
		_TimerList.Add(timer);
		return timer; 
	}

	public void StopTimer(ValbezoTimer timertoStop)
	{
		foreach(var item in _TimerList)
		{
			if(item == timertoStop)
			{
				// Returning right after the removal keeps the loop from continuing over the
				// changed list.
				_TimerList.Remove(item);
				return;
			}
		}
		ValbezoDebug.LogWarning("[TimeManager] StopTimer,  timer not found !");
	}

	public void ResetTimer(ValbezoTimer timertoStop)
	{
		foreach(var item in _TimerList)
		{
			if(item == timertoStop)
			{
				// Setting the counter to zero makes the timer fire on the next Update rather than
				// restart its length.
				item.Counter = 0;
				return;
			}
		}
		ValbezoDebug.LogWarning("[TimeManager] ResetTimer,  timer not found !");

	}

}
