using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Gameplay  Timer using Update, don't forget to call Update in a monobehaviour
///  the timer ends when you call the event
///  
///  Modified version of the GameplayTimer
///  
/// </summary>
[System.Serializable]
public class GameplayLoopTimer
{
	[SerializeField]
	protected float _timerDuration = 2;


	protected float _timerTime = 2;
	protected bool _timerOn = false;


	#region Events
	public delegate void TimerEndedHandler();
	public event TimerEndedHandler timerEndedEvent;

	#endregion

	#region Getters/Setters

	public float TimerDuration
	{
		get {return _timerDuration;}
		set
		{ 
			_timerDuration = value;
			if(!inTimer)
			{
				_timerTime = value;
			}
		}

	}

	public float timerTime
	{
		get { return _timerTime; }
		set {_timerTime = value; _timerTime = Mathf.Clamp(_timerTime, 0, _timerDuration);}
	}

	public float timerRatio
	{
		get {  return (_timerTime)/(_timerDuration);}
		set {  _timerTime = value*_timerDuration ; _timerTime = Mathf.Clamp(_timerTime, 0, _timerDuration);}
	}

	public bool inTimer
	{
		get { return InTimer();}
		private set { ;}
	}
	#endregion

	#region Event Triggers

	private void TimerEndedEvent()
	{
		if ( timerEndedEvent != null )
		{
			timerEndedEvent();
		}
	}

	#endregion
 
	#region Public Interface
	/// <summary>
	/// Call this function before using the timer, or at any moment to reset the timer
	/// </summary>
	public void Init()
	{
		_timerTime = TimerDuration;
	}

	/// <summary>
	/// Call this function to start the Timer
	/// </summary>
	public void StartTimer()
	{
		if(!inTimer)
		{
			_timerTime = 0;
		}
		_timerOn = true;
	}

	public void Update()
	{
		if(inTimer)
		{
			_timerTime+= Time.deltaTime;
			if(_timerTime >= _timerDuration)
			{
				_timerTime -= _timerDuration;
				TimerEndedEvent();
			} 
		}
	}

	/// <summary>
	/// Call this function to reset the Timer
	/// </summary>
	public void ResetTimer()
	{
		_timerTime = 0;
	}

	/// <summary>
	/// Stops and Reset the timer
	/// </summary>

	public void Stop()
	{
		ResetTimer();	
		_timerOn = false;
	}
	#endregion


	#region Private Functions

	private bool InTimer()
	{
		return _timerOn;
	}

	#endregion

}
