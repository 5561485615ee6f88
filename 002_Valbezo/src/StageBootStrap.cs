/*
 * Starts the stage tree. Start gathers every stage to initialize from the root, repeats each
 * stage's Init until it returns true, then enters the root. Unless _allowDestroyOnLoad is set, the
 * first instance persists across scene loads, and later instances destroy their own GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using mutils;

public class StageBootStrap : MonoBehaviour
{
	[SerializeField]
	private AbstractStage _rootStage;

	[SerializeField]
	bool _allowDestroyOnLoad;

	#region Static members
	static private StageBootStrap _instance = null;
	#endregion

	#region Special
	void Awake()
	{
		if(_allowDestroyOnLoad)
		{
			return;
		}

		if(_instance != null)
		{
			Debug.LogWarning("[StageBootStrap] Another instance has been detected. Destroying myself!");
			GameObject.Destroy(gameObject);
		}
		else
		{
			_instance = this;
		}
	}

	void Start()
	{
		List<AbstractStage> gatheredStageToInit = new List<AbstractStage>();

		// The root is gathered with no parent stage.
		_rootStage.GatherInitializationList(null, ref gatheredStageToInit);

		foreach(AbstractStage stage in gatheredStageToInit)
		{
			while(!stage.Init());
		}

		_rootStage.EnterStage();

		if(!_allowDestroyOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
	}
	#endregion
}
