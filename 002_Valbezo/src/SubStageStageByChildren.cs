/*
 * Collects the direct child stages, registers each under its GameObject name with a running index,
 * and keeps only one of them entered at a time. Gathering has to run before entering or switching,
 * because it fills the list and the name map that OnEnterStage, GoToStage and SetFirstStage read.
 */
using UnityEngine;
using System.Collections.Generic;


public class SubStageStageByChildren : SubStageInterface
{
    List<AbstractStage> _stageList;
    protected override void OnGatherInitializationList(ref List<AbstractStage> gatheredStageToInit)
    {
        _stageList = new List<AbstractStage>();

        // GetComponentsInChildren also returns this object and deeper descendants, so the filter
        // below keeps only direct children; i counts only accepted children, so it always matches
        // the child's position in _stageList.
        AbstractStage[] listChildStage = GetComponentsInChildren<AbstractStage> ();
        int i = 0;
        foreach (AbstractStage child in listChildStage) 
        {
            if(child != this && child.transform.parent == transform)
            {
                // A child with a duplicate name is skipped entirely, so it is neither initialized
                // nor reachable by name.
                if (_subStagesByName.ContainsKey(child.name))
                {
                    Debug.LogError("[NamedSubStageStage] There is already a stage named " + child.name);
                    continue;
                }

                child.GatherInitializationList(this, ref gatheredStageToInit);
                
                _subStagesByName.Add(child.name, i);
                _stageList.Add(child);
                ++i;
            }
        }
    }

    protected override void OnEnterStage()
    {
        // When the first index is past the end of the list (for example index 2 with two
        // children), no child is entered and CurrentStage stays null.
        if (_stageList.Count <= _firstStageIndex) return;
        _currentStage = _stageList [_firstStageIndex];
        _currentStage.EnterStage ();
    }

    protected override void OnLeaveStage()
    {
        if (_currentStage != null)
            _currentStage.LeaveStage ();
        _currentStage = null;

    }

    public override void GoToStage(string name)
    {
        if (!StageIsActive)
        {
            Debug.LogError("[NamedSubStageStage] Stage is not actif yet!");
            return;
        }
        
        if (!_subStagesByName.ContainsKey(name))
        {
            Debug.LogError("[NamedSubStageStage] There is no sub-stage named " + name + "(game object = " + gameObject.name +")");
            return;
        }

        if (_currentStage != null)
            _currentStage.LeaveStage();

        _currentStage = _stageList[_subStagesByName[name]];
        _currentStage.EnterStage();
    }

    public override void SetFirstStage(string name)
    {
        if (_subStagesByName.ContainsKey(name))
        {
            _firstStageIndex = _subStagesByName[name];
        }
        else
        {
            Debug.LogError("[NamedSubStageStage] There is no sub-stage named " + name);
        }
    }

    public override bool ContainsName(string name)
    {
        return _subStagesByName.ContainsKey(name);
    }
}
