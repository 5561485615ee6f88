/*
 * Keeps a paused flag for a stage. OnPause or OnResume is called and the matching event raised
 * only when the state actually changes; a repeated Pause or Resume is logged instead. Entering or
 * leaving the stage clears the flag without calling OnResume or raising onResumeEvent.
 */
using System;
using mutils;

public abstract class PausableStage : AbstractStage
{
	public event Action onPauseEvent;
	public event Action onResumeEvent;

	#region Variables
	private bool				_paused;
	#endregion

	#region Properties
	public bool Paused
	{
		get { return _paused; }
		set
		{
			// Setting Paused to its current value goes through Pause or Resume and is logged.
			if(value)
			{
				Pause();
			}
			else
			{
				Resume();
			}
		}
	}
	#endregion

	#region Functions
	public void Pause()
	{
		if(!_paused)
		{
			_paused = true;
			OnPause();

			if(onPauseEvent != null)
			{
				onPauseEvent();
			}
		}
		else
		{
			ValbezoDebug.LogError("[PausableStage] Already paused!");
		}
	}

	public void Resume()
	{
		if(_paused)
		{
			_paused = false;
			OnResume();

			if(onResumeEvent != null)
			{
				onResumeEvent();
			}
		}
		else
		{
			ValbezoDebug.LogError("[PausableStage] Already resumed!");
		}
	}
	
	protected virtual void OnPause()
	{
	}
	
	protected virtual void OnResume()
{
}
	#endregion

	#region Special
	protected override void OnEnterStage()
	{
		// The flag is cleared directly, so a stage left while paused returns unpaused.
		_paused = false;
	}
	
	protected override void OnLeaveStage()
	{
		_paused = false;
	}
	#endregion
}
