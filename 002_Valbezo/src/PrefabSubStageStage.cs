/*
 * Like the named variant, but each sub-stage is a prefab copy keyed by the prefab's name.
 * Gathering instantiates each valid prefab and places it under the popup anchor if it is a
 * GameScreenStage or has a UIPanel on it or a child, otherwise under this stage. It then
 * deactivates the copy, gathers its init list with this stage as parent and records its index.
 * Entering starts the sub-stage picked by SetFirstStage, and GoToStage leaves the current one and
 * enters the named one.
 */
using System.Collections.Generic;
using UnityEngine;
using mutils;

public class PrefabSubStageStage : SubStageInterface
{
	[SerializeField]
	List<AbstractStage>		_subStagesPrefabs = new List<AbstractStage>();

	private List<AbstractStage>	_subStagesInstantiated = new List<AbstractStage>();

	public List<AbstractStage> SubStagesPrefab{
		get{
			return _subStagesPrefabs;
		}
	}

	#region Special
	protected override void OnGatherInitializationList(ref List<AbstractStage> gatheredStageToInit)
	{
		// instantiate all stages prefabs + disabling children stages aaand  adding it to the list of all stage to be init
		for(int i = 0 ; i < _subStagesPrefabs.Count ; i++)
		{
			AbstractStage subStagePrefab = _subStagesPrefabs[i];
			
			// Null and duplicate-named prefabs are logged and are not instantiated.
			if(subStagePrefab == null)
			{
				ValbezoDebug.LogError("[PrefabSubStageStage] Stage at index " + i + " is null.");
			}
			else if(_subStagesByName.ContainsKey(subStagePrefab.name))
			{
				ValbezoDebug.LogError("[PrefabSubStageStage] There is already a stage named " + subStagePrefab.name);
			}
			else
			{
				// instantiate prefab
				AbstractStage subStage = Instantiate(subStagePrefab) as AbstractStage;
				if(subStage is GameScreenStage || subStage.GetComponent<UIPanel>() != null || subStage.GetComponentInChildren<UIPanel>() != null)
				{
					// The parent is the first AnchorPopup that FindObjectOfType finds in the
					// scene.
					subStage.transform.parent = FindObjectOfType<AnchorPopup>().transform;
				}
				else
				{
					subStage.transform.parent = this.transform;
				}

				subStage.transform.localPosition = Vector3.zero;
				subStage.transform.localScale = Vector3.one;
				// The copy is deactivated so it stays hidden until it is entered.
				subStage.gameObject.SetActive(false);

				// correct its name (remove '(Clone)')
				subStage.name = subStagePrefab.name;

				// init instantiated stage
				subStage.GatherInitializationList(this, ref gatheredStageToInit);
				
				// The index points into _subStagesInstantiated, so skipped prefabs leave no gaps.
				// For example, prefabs [A, null, B] map A to 0 and B to 1.
				_subStagesByName.Add(subStagePrefab.name, _subStagesInstantiated.Count);
				_subStagesInstantiated.Add(subStage);
			}
		}	
	}

	protected override void OnEnterStage()
	{
		// The index set by SetFirstStage is only valid after gathering has filled the map.
		_currentStage = _subStagesInstantiated[_firstStageIndex];
		_currentStage.EnterStage();
	}
	
	protected override void OnLeaveStage()
	{
		_currentStage.LeaveStage();
		
		_currentStage = null;
	}
	#endregion

	#region Base Properties Accessors
	public override void GoToStage(string name)
	{
		if(!StageIsActive)
		{
			ValbezoDebug.LogError("[PrefabSubStageStage] Stage is not actif yet!");
			return;
		}
		else if(!_subStagesByName.ContainsKey(name))
		{
			ValbezoDebug.LogError("[PrefabSubStageStage] There is no sub-stage named " + name);
			return;
		}
		
		_currentStage.LeaveStage();
		
		// Going to the current name leaves the same stage and enters it again.
		_currentStage = _subStagesInstantiated[_subStagesByName[name]];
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
			ValbezoDebug.LogError("[PrefabSubStageStage] There is no sub-stage named " + name);
		}
	}
	
	public override bool ContainsName(string name)
	{
		return _subStagesByName.ContainsKey(name);
	}
	#endregion
}
