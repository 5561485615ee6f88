/*
 * Base of every stage of the navigation tree. The root gathers the tree into an initialization
 * list (parents before their children, each remembering its parent), calls Init on each until it
 * reports completion, then enters the root. Entering or leaving runs the stage's own work
 * (OnEnterStage / OnLeaveStage) and then OnEndEnterStage / OnEndLeaveStage, which by default
 * report the stage as really entered or left at once; a stage with a transition overrides them and
 * raises the events itself when its transition ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractStage : MonoBehaviour
{
	public event Action<AbstractStage> onReallyEnterStageEvent;
	public event Action<AbstractStage> onReallyLeaveStageEvent;

	private AbstractStage _parentStage;
	private bool _stageIsActive;

	public AbstractStage ParentStage
	{
		get { return _parentStage; }
	}

	public bool StageIsActive
	{
		get { return _stageIsActive; }
	}

	public void GatherInitializationList(AbstractStage parent, ref List<AbstractStage> gatheredStageToInit)
	{
		_parentStage = parent;
		gatheredStageToInit.Add(this);

		OnGatherInitializationList(ref gatheredStageToInit);
	}

	/// <summary>
	/// True once the stage is ready; called again on later frames while it returns false.
	/// </summary>
	public bool Init()
	{
		return OnInit();
	}

	public void EnterStage()
	{
		_stageIsActive = true;

		OnEnterStage();
		OnEndEnterStage();
	}

	public void LeaveStage()
	{
		_stageIsActive = false;

		OnLeaveStage();
		OnEndLeaveStage();
	}

	protected virtual void OnGatherInitializationList(ref List<AbstractStage> gatheredStageToInit)
	{
	}

	protected virtual bool OnInit()
	{
		return true;
	}

	protected virtual void OnEnterStage()
	{
	}

	protected virtual void OnLeaveStage()
	{
	}

	protected virtual void OnEndEnterStage()
	{
		RaiseReallyEnterEvent();
	}

	protected virtual void OnEndLeaveStage()
	{
		RaiseReallyLeaveEvent();
	}

	protected void RaiseReallyEnterEvent()
	{
		if (onReallyEnterStageEvent != null)
		{
			onReallyEnterStageEvent(this);
		}
	}

	protected void RaiseReallyLeaveEvent()
	{
		if (onReallyLeaveStageEvent != null)
		{
			onReallyLeaveStageEvent(this);
		}
	}
}
