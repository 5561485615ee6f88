/*
 * Alternates between two copies of one stage. Gathering clones the serialized stage into a sibling
 * and gathers both copies. Entering always starts on the original, and PingPong leaves the current
 * copy, enters the other one and swaps them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PingPongStage : AbstractStage
{
	#region Variables
	[SerializeField]
	private	AbstractStage	_stage0;
	
	private	AbstractStage	_stage1;
	#endregion
	
	private bool			_usingStage0 = true;
	#region Special
	protected override void OnGatherInitializationList(ref List<AbstractStage> gatheredStageToInit)
	{
		// instantiate stage0 as stage1
		_stage1 = Instantiate(_stage0) as AbstractStage;
		
		// The clone exists only after gathering, so _stage1 is null before then. Scale is reset to
		// 1 after reparenting.
		_stage1.transform.parent = _stage0.transform.parent;
		_stage1.transform.localScale = Vector3.one;
		
		_stage0.GatherInitializationList(this, ref gatheredStageToInit);
		_stage1.GatherInitializationList(this, ref gatheredStageToInit);
	}

	protected override void OnEnterStage()
	{
		base.OnEnterStage();

		_usingStage0 = true;
		_stage0.EnterStage();
	}
	
	protected override void OnLeaveStage()
	{
		// The copy that is current at this moment is the one that gets left.
		base.OnLeaveStage();
		
		(_usingStage0 ? _stage0 : _stage1).LeaveStage();
	}
	#endregion

	#region Methods
	public AbstractStage CurrentStage
	{
		get { return _usingStage0 ? _stage0 : _stage1; }
	}
	
	public AbstractStage InactiveStage
	{
		get { return _usingStage0 ? _stage1 : _stage0; }
	}
	
	public void PingPong()
	{
		CurrentStage.LeaveStage();
		InactiveStage.EnterStage();
		
		// The flag flips after both calls, so while they run CurrentStage still names the copy
		// being left.
		_usingStage0 = !_usingStage0;
	}
	#endregion
}
