using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Gameplay  Timer using Update, don't forget to call Update in a monobehaviour
///  the timer stops when you call the event
/// </summary>
[System.Serializable]
public class GameplayTimer
{

	[SerializeField]
	private float _timerDuration = 2;

	private float _timerTime = 2;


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
			if(!inTimer)
			{
				_timerTime = value;
			}
			_timerDuration = value;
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

	#region Private Functions

	private bool InTimer()
	{
		return _timerTime < _timerDuration;
	}



	#endregion

	#region Public Interface

	/// <summary>
	/// Call this function to start the Timer
	/// </summary>
	public void StartTimer()
	{
		if(!inTimer)
		{
			_timerTime = 0;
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
	/// Updates the timer, need to be called in a GameplayLoopManager
	/// </summary>
	public void Update()
	{
		if(inTimer)
		{
			_timerTime+= Time.deltaTime;
			if(!inTimer)
			{		
				TimerEndedEvent();
			} 
		}
	}

	/// <summary>
	/// Call this function before using the timer, or at any moment to reset the timer
	/// </summary>
	public void Init()
	{
		_timerTime = TimerDuration;

	}
	
	/// <summary>
	/// Stops and Resettt the timer
	/// </summary>
	public void Stop()
	{
		_timerTime = TimerDuration;
		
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
}
