/*
 * Manages a single stage created from a prefab and passes enter and leave on to it. The copy is
 * made during gathering unless _instantiateOnEnterStage defers it to the first enter. With
 * _destroyOnLeaveStage, the copy is destroyed once its leave has finished, and a new one is made
 * on the next enter. Each copy initializes its own gathered stages by repeating Init until it
 * returns true.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabStage : AbstractStage
{
	[SerializeField]
	private AbstractStage _prefabStage;
	
	[SerializeField]
	private bool _parentToMainPopup = false;

	[SerializeField]
	private bool _instantiateOnEnterStage = false;
	
	[SerializeField]
	private bool _destroyOnLeaveStage = false;

	// the stage we manage
	private AbstractStage _instantiatedStage = null;
	
	#region Special
	protected override void OnGatherInitializationList(ref List<AbstractStage> gatheredStageToInit)
	{
		if(_instantiateOnEnterStage)
		{
			// Deferred creation adds nothing to the caller's init list.
			return;
		}

		// instantiate  prefab
		InstantiateStagePrefab();
	}
	
	private void InstantiateStagePrefab()
	{
		if(_prefabStage == null)
		{
			ValbezoDebug.LogError("[PrefabSubStageStage] Stage has no prefab ! " + this.name);
			return;
		}

		// instantiate prefab
		_instantiatedStage = Instantiate(_prefabStage) as AbstractStage;
		if(_parentToMainPopup)
		{
			// Position and scale are set after reparenting, so they are relative to the popup
			// anchor.
			_instantiatedStage.transform.parent = AnchorPopup.GetLastAnchorPopup().transform;
		}

		// standard behaviour
		_instantiatedStage.transform.localPosition = Vector3.zero;
		// Resetting position to zero and scale to one puts the copy at its parent's origin at
		// normal size.
		_instantiatedStage.transform.localScale = Vector3.one;

		// disable substage
		foreach(MenuStage stage in _instantiatedStage.GetComponentsInChildren<MenuStage>())
		{
			// Child MenuStages are switched off, so they appear only when entered.
			NGUITools.SetActive(stage.gameObject, false);
		}

		// init instantiated stage
		List<AbstractStage> gatheredStageToInit = new List<AbstractStage>();

		_instantiatedStage.GatherInitializationList(ParentStage, ref gatheredStageToInit);

		// Stages are initialized in gather order, each finished completely, by looping Init until
		// it returns true, before the next one starts.
		foreach(AbstractStage stage in gatheredStageToInit)
		{
			while(!stage.Init());
		}
	}

	protected override void OnEnterStage()
	{
		// With destroy-on-leave the reference is cleared on every leave, so a fresh copy is
		// created here on each enter.
		if((_instantiateOnEnterStage || _destroyOnLeaveStage) && _instantiatedStage == null)
		{
			InstantiateStagePrefab();
		}

		if(_instantiatedStage != null)
		{
			_instantiatedStage.EnterStage();
		}
	}
	
	protected override void OnLeaveStage()
	{
		if(_instantiatedStage == null)
		{
			return;
		}

		if(_destroyOnLeaveStage)
		{
			// The destroy handler is subscribed before LeaveStage, so a leave that finishes inside
			// the call still destroys the copy.
			_instantiatedStage.onReallyLeaveStageEvent  += DestroyStageOnLeave;
		}

		_instantiatedStage.LeaveStage();

		if(_destroyOnLeaveStage)
		{
			// The reference is dropped at once, even though the object is destroyed only when its
			// leave completes.
			_instantiatedStage = null;
		}
	}

	void DestroyStageOnLeave(AbstractStage sender)
	{
		sender.onReallyLeaveStageEvent  -= DestroyStageOnLeave;
		Destroy(sender.gameObject);
	}
	#endregion
}
