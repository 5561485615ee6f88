/*
 * Enters its child stages only once a named scene is loaded. If another level is active, it starts
 * an async load, optionally shows a loading object kept across the load, and lets Update finish
 * the enter when loading is over. Leaving cancels a pending enter and removes the loading object.
 */
using mutils;
using UnityEngine;

public class SceneStage : SubStageStageByChildren
{
	[SerializeField]
	string 		_sceneName = string.Empty;
	
	[SerializeField]
	GameObject 	_containerLoading;
	
	private GameObject _currentLoadingObj = null;
	
	private bool 		_bNeedToCallEnterStage = false;

	#region Special
	protected override void OnEnterStage()
	{
		// If the scene is already loaded, the children are entered immediately.
		if(Application.loadedLevelName != _sceneName)
		{
			LoadLevel();
		}
		else
		{
			base.OnEnterStage();
		}
	}

	private void LoadLevel()
	{
		UnityEngine.Application.LoadLevelAsync(_sceneName);

		// register for call-back
		_bNeedToCallEnterStage = true;

		// instantiate loadingScene
		if(_containerLoading != null)
		{
			_currentLoadingObj = Instantiate(_containerLoading) as GameObject;
			_currentLoadingObj.SetActive(true);
			// The loading object is kept through the level change so it stays shown until Update
			// destroys it.
			GameObject.DontDestroyOnLoad(_currentLoadingObj);
		}
	}

	protected override void OnLeaveStage()
	{
		_bNeedToCallEnterStage = false;
		if(_currentLoadingObj != null)
		{
			Destroy(_currentLoadingObj);
			_currentLoadingObj = null;
		}
		base.OnLeaveStage();
	}

	void Update()
	{
		// This is polled every frame. The flag is set only by LoadLevel and cleared by
		// OnLeaveStage, so leaving during a load stops the late enter.
		if(!Application.isLoadingLevel && _bNeedToCallEnterStage)
		{
			if(_currentLoadingObj != null)
			{
				Destroy(_currentLoadingObj);
				_currentLoadingObj = null;
			}

			// unregister call-back
			base.OnEnterStage();
			_bNeedToCallEnterStage = false;
		}
	}
	#endregion
}
