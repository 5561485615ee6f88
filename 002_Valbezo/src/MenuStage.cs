/*
 * Runs a menu stage's enter and leave through the shared MenuTransitionManager. Input is switched
 * off, child MenuStageComponents get their first hooks, and the transition is started. The
 * completion callback then turns input back on, runs the after-transition hooks and raises the
 * base class's really-entered or really-left event. OnMenuEnterStage is raised as soon as the
 * enter transition has been started, not when it ends.
 */
using System;
using UnityEngine;
using mutils;

public class MenuStage : AbstractStage
{
	public static event Action<MenuStage> OnMenuEnterStage;

	#region Special
	protected override void OnEnterStage()
	{
		// The object is activated before the transition starts, so the manager has an active
		// object to move, scale or fade.
		NGUITools.SetActive(this.gameObject, true);

		MenuTransitionManager.Instance.EnableInput(false);

		foreach(MenuStageComponent stageComponent in GetComponentsInChildren<MenuStageComponent>())
		{
			stageComponent.OnEnterStage();
		}

		// With the IMMEDIATE transition type, the manager calls ReallyEnter before Transit
		// returns. In that case the after-transition hooks run before OnMenuEnterStage is raised.
		Transit(true, ReallyEnter);

		// warn anyone else that this stage just finished to enter
		if (OnMenuEnterStage != null)
		{
			OnMenuEnterStage(this);
		}
	}

	protected override void OnLeaveStage()
	{
		MenuTransitionManager.Instance.EnableInput(false);

		foreach(MenuStageComponent stageComponent in GetComponentsInChildren<MenuStageComponent>())
		{
			stageComponent.OnLeaveStage();
		}

		Transit(false, ReallyLeave);
	}

	private void ReallyEnter()
	{
		MenuTransitionManager.Instance.EnableInput(true);

		OnEnterStageAfterTransition();

		foreach(MenuStageComponent stageComponent in GetComponentsInChildren<MenuStageComponent>())
		{
			stageComponent.OnEnterStageAfterTransition();
		}

		RaiseReallyEnterEvent();	
	}

	private void ReallyLeave()
	{
		MenuTransitionManager.Instance.EnableInput(true);

		// The object is deactivated before the hooks run. That is why the loop below passes true,
		// so that components on inactive objects are still found.
		NGUITools.SetActive(this.gameObject, false);

		OnLeaveStageAfterTransition();

		foreach(MenuStageComponent stageComponent in GetComponentsInChildren<MenuStageComponent>(true))
		{
			stageComponent.OnLeaveStageAfterTransition();
		}

		RaiseReallyLeaveEvent();
	}

	protected virtual void OnEnterStageAfterTransition()
	{
	}

	protected virtual void OnLeaveStageAfterTransition()
	{
	}
	
	void Transit(bool enter, Action callback)
	{
		MenuTransitionManager.Instance.Transit(enter, this.gameObject, callback);
	}

	protected override void OnEndEnterStage()
	{
	}

	protected override void OnEndLeaveStage()
	{
	}
	#endregion
}
