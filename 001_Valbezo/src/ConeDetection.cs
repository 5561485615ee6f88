/*
 * Runs a staged hit check over the TriggersAreaDetection children, ordered from the narrowest box
 * to the widest, starting one stage per timer interval. Each stage rejects the targets earlier
 * stages already reported, so a target is reported at most once per detection. The finish event is
 * raised by the first stage result that arrives after the last stage has started.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConeDetection : MonoBehaviour
{
	public delegate void	HasFinishDetectionHandler(ConeDetection sender);
	public delegate void	HittableHasBeenHitHandler(TriggersAreaDetection sender, Hittable hitted);

	public event HittableHasBeenHitHandler	hittableHasBeenHitEvent = null;
	public event HasFinishDetectionHandler  hasFinishDetectionEvent = null;
	
	private List<Hittable>					_rejectedsHittables 	= new List<Hittable>();
	private List<TriggersAreaDetection>		_detectors				= new List<TriggersAreaDetection>();
	private int								_currentDetector		= 0;
	private GameplayLoopTimer				_timer					= new GameplayLoopTimer();
	
	
	/// <summary>
	/// Resets the stage index and the rejected list, so each call starts again from the narrowest
	/// detector; Detect then runs each time the timer ends.
	/// </summary>
	public void	StartDetection(float detectionInterval)
	{
		_currentDetector	= 0;
		_rejectedsHittables.Clear();
		_timer.TimerDuration = detectionInterval;
		_timer.timerEndedEvent -= Detect;
		_timer.timerEndedEvent += Detect;
		_timer.Stop();
		_timer.StartTimer();
	}

	void Start()
	{
		foreach(TriggersAreaDetection detector in GetComponentsInChildren<TriggersAreaDetection>())
		{
			_detectors.Add(detector);
		}
		// Sorted by the BoxCollider width in x, smallest first.
		_detectors.Sort((TriggersAreaDetection x, TriggersAreaDetection y) => x.GetComponent<BoxCollider>().size.x < y.GetComponent<BoxCollider>().size.x ? -1 : 1);
	}
	
	void Update()
	{
		if (InGameScene.Paused) return;

		_timer.Update();
	}
	
	void	Detect()
	{
		TriggersAreaDetection currentDetector = _detectors[_currentDetector];
		foreach(Hittable hittable in _rejectedsHittables)
		{
			currentDetector.AddRejected(hittable);
		}
		Vector3 previousPosition	= currentDetector.transform.localPosition;
		// The detector is moved far away and straight back before its trigger starts, so its final
		// position is unchanged.
		currentDetector.transform.localPosition = Vector3.up * 10000;
		currentDetector.transform.localPosition = previousPosition;
		currentDetector.StartTrigger(DetectionDone);
		_currentDetector++;
		if(_currentDetector >= _detectors.Count)
		{
			// Once the last stage has started, the timer starts no further stages.
			_timer.timerEndedEvent	-= Detect;
		}
	}
	
	void DetectionDone(TriggersAreaDetection sender)
	{
		// Hits are added to the rejected list so that later stages receive them through
		// AddRejected.
		foreach(Hittable hittable in sender.Detect())
		{
			_rejectedsHittables.Add(hittable);
			if(hittableHasBeenHitEvent != null)
			{
				hittableHasBeenHitEvent(sender, hittable);
			}
		}
		sender.StopTrigger();
		if(_currentDetector >= _detectors.Count)
		{
			if(hasFinishDetectionEvent != null)
			{
				hasFinishDetectionEvent(this);
			}
		}
	}
}
