/*
 * Base for a stage that owns named child stages and keeps one of them current; subclasses fill the
 * name map and implement switching between children.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SubStageInterface : AbstractStage
{
    protected AbstractStage _currentStage;
    /// <summary>
    /// Maps a child's name to its index in the subclass's own stage list.
    /// </summary>
    protected Dictionary<string, int> _subStagesByName = new Dictionary<string, int>();

    [SerializeField]
    protected int _firstStageIndex;

    public AbstractStage CurrentStage
    {
        get
        {
            return _currentStage;
        }
    }

    public abstract void GoToStage(string name);
    public abstract void SetFirstStage(string name);
    public abstract bool ContainsName(string name);
}
