/*
 * Switches between sub-stages listed in the inspector under a name each, with one current at a
 * time. Gathering maps each valid name to its list index and adds auto-init sub-stages to the init
 * list. Entering starts the sub-stage picked by SetFirstStage. This stage raises its own
 * really-entered or really-left event when that sub-stage's event arrives, and GoToStage leaves
 * the current sub-stage and enters the named one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using mutils;

public class NamedSubStageStage : SubStageInterface
{
	[Serializable]
	private class NamedStage
	{
		public string Name
		{
			get { return _name; }
		}
		
		public AbstractStage Stage
		{
			get { return _stage; }
		}

		public bool ShouldAutoInit
		{
			get { return _autoInit; }
		}

		[SerializeField]
		private AbstractStage			_stage;

		// stage like container of GM_PAGE_GROWTH, GM_PAGE_SETTINGS...
		[SerializeField]
		private string					_name = "stageName";

		[SerializeField]
		private bool 					_autoInit = true;
	}

	[SerializeField]
	private List<NamedStage>				_subStages = new List<NamedStage>();

	#region Special
	protected override void OnGatherInitializationList(ref List<AbstractStage> gatheredStageToInit)
	{
		for(int i = 0 ; i < _subStages.Count ; i++)
		{
			NamedStage subStage = _subStages[i];

			// Duplicate names and null stages are logged and get no map entry, so they cannot be
			// reached by name. Indices stay positions in _subStages, so later entries keep their
			// own index.
			if(_subStagesByName.ContainsKey(subStage.Name))
			{
				ValbezoDebug.LogError("[NamedSubStageStage] There is already a stage named " + subStage.Name);
			}
			else if(subStage.Stage == null)
			{
				ValbezoDebug.LogError("[NamedSubStageStage] Stage named " + subStage.Name + " is null.");
			}
			else
			{
				// Stages that are not auto-initialized still get a map entry below, so GoToStage
				// can reach them whether or not they were initialized.
				if(subStage.ShouldAutoInit)
				{
					subStage.Stage.GatherInitializationList(this, ref gatheredStageToInit);
				}
				else
				{
					Debug.Log("[NamedSubStageStage]  Stage named " + subStage.Name + " is not initialized automatically with its parent. Make sure to init it manually before trying to switch.");
				}

				_subStagesByName.Add(subStage.Name, i);
			}
		}
	}

	protected override void OnEnterStage()
	{
		// The index comes from SetFirstStage, which can only find names after gathering has filled
		// the map.
		_currentStage = _subStages[_firstStageIndex].Stage;
		// The handler unsubscribes itself on its first call, so it fires once per enter.
		_currentStage.onReallyEnterStageEvent += OnReallyEnterSubStage;

		_currentStage.EnterStage();
	}

	protected override void OnLeaveStage()
	{
		// The handler is subscribed before LeaveStage, in case the sub-stage raises its event from
		// inside that call, as a MenuStage does with an immediate transition.
		_currentStage.onReallyLeaveStageEvent += OnReallyLeaveSubStage;

		_currentStage.LeaveStage();

		_currentStage = null;
	}

	void OnReallyEnterSubStage(AbstractStage sender)
	{
		RaiseReallyEnterEvent();

		sender.onReallyEnterStageEvent -= OnReallyEnterSubStage;
	}

	void OnReallyLeaveSubStage(AbstractStage sender)
	{
		RaiseReallyLeaveEvent();

		sender.onReallyLeaveStageEvent -= OnReallyLeaveSubStage;
	}
	
	protected override void OnEndEnterStage()
	{
	}

	protected override void OnEndLeaveStage()
	{
	}
	#endregion

	#region Base Properties Accessors
	public override void GoToStage(string name)
	{
		if(!StageIsActive)
		{
			ValbezoDebug.LogError("[NamedSubStageStage] Stage is not actif yet! " + this.name);
			return;
		}
		else if(!_subStagesByName.ContainsKey(name))
		{
			ValbezoDebug.LogError("[NamedSubStageStage] There is no sub-stage named " + name);
			return;
		}

		// Switching here subscribes no handler, so moving between sub-stages raises none of this
		// stage's own really-entered or really-left events.
		_currentStage.LeaveStage();
		
		_currentStage = _subStages[_subStagesByName[name]].Stage;
		_currentStage.EnterStage();
	}

	public override void SetFirstStage(string name)
	{
		if(_subStagesByName.ContainsKey(name))
		{
			_firstStageIndex = _subStagesByName[name];
		}
		else
		{
			ValbezoDebug.LogError("[NamedSubStageStage] There is no sub-stage named " + name);
		}
	}

	public override bool ContainsName(string name)
	{
		return _subStagesByName.ContainsKey(name);
	}

	public AbstractStage GetStage(string name)
	{
		// Unknown names give null, and so do names skipped at gathering as duplicates or null
		// stages.
		if(!ContainsName(name))
		{
			return null;
		}

		return _subStages[_subStagesByName[name]].Stage;
	}
	#endregion
}
