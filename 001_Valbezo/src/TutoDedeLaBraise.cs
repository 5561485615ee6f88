/*
 * Runs the tutorial whose static DedeLaBraise flag is true unless the save records the easy
 * mission on Map_04b as finished. Once the scene is ready it waits, shows a popup and launches the
 * first wave. It then counts waves that end with nobody left. On the second such wave it waits for
 * new enemies, locks camera input, pans the camera, shows the air support popup, drops napalm
 * bombs and restores camera input. Two scene-exit handlers remove the subscriptions and clear the
 * flag.
 */
using UnityEngine;
using System;


public class TutoDedeLaBraise : TutoManager
{
    [SerializeField]
    AbstractValbezoPopup _popupTutoDedeLaBraise;

    [SerializeField]
    AbstractValbezoPopup _popupTutoAirSupportIncoming;

    /// <summary>
    /// Counts only waves whose next-wave condition is that nobody is left.
    /// </summary>
    int _countNotAnyoneLeft = 0;

    [SerializeField]
    private float _timeBeforePopupTutoDedeLaBraise = 5f;

    [SerializeField]
    Vector3 _cameraMoveTo = Vector3.zero;

    [SerializeField]
    private float _timeToWaitBeforeAirSupportPopup = 1f;


    static bool _dedeLaBraise = false;
    public static bool DedeLaBraise
    {
        get { return _dedeLaBraise; }
    }

    bool _dedeLaBraiseRegisteredOnExitScene = false;

    override public bool MissionIsNotLoosable
    {
        get { return false; }
    }

    override public bool MissionIsATuto
    {
        get { return false; }
    }

    override protected void ExtraDestroy()
    {
        if (_dedeLaBraiseRegisteredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    override protected void ExtraStart()
    {
		// The flag is true when the stored value is missing or false: a stored true gives (true &&
		// true) == false, which is false, and a missing key gives false == false, which is true.
		// The out write is then overwritten by this result.
		_dedeLaBraise = (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.CURRENT_ENV, "Map_04b" + WaveManager.EMission.E_MISSION_EASY, out _dedeLaBraise) && _dedeLaBraise) == false;
        
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _dedeLaBraiseRegisteredOnExitScene = true;

        // A separate handler clears the flag only on a real scene exit; ExtraDestroy calls only
        // OnStartExitScene, so destroying the object without an exit keeps the flag.
        InGameScene.StartExitInGameSceneEvent += OnlyOnStartExitScene;

        if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady)
        {
            SceneIsStarted();
        }
        else
        {
            WaveManager.SceneIsReadyEvent += SceneIsReady;
        }    
    }

    void SceneIsReady()
    {
        WaveManager.SceneIsReadyEvent -= SceneIsReady;
        SceneIsStarted();
    }

    void SceneIsStarted()
    {
        // Subscribed only once the scene has started; OnStartExitScene removes it.
        WaveManager.Instance.notAnyoneLeft += NotAnyoneLeft;

        Wait(_timeBeforePopupTutoDedeLaBraise, DisplayDedeLaBraisePopup);
    }

    void DisplayDedeLaBraisePopup()
    {
        DisplayPopup(_popupTutoDedeLaBraise, LaunchFirstWave);
    }

    void LaunchFirstWave()
    {
        TutoInstantiator.Instance.LaunchWaveOrNextTuto(true);
    }

    void NotAnyoneLeft(Wave sender)
    {
        if (sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT)
        {
            _countNotAnyoneLeft++;

            // Uses == rather than >=, so the air support sequence starts only on the second
            // qualifying wave and never again.
            if (_countNotAnyoneLeft == 2)
                WaitForNextCharacters();
        }
    }

    void WaitForNextCharacters()
    {
        // Polls every half second until the next wave has spawned at least one enemy.
        if (WaveManager.Instance.ActiveEnnemies.Count <= 0)
            Wait(0.5f, WaitForNextCharacters);
        else
        {
            // Camera input stays off during the pan and popup and is turned back on in
            // DisplayNarrativeAirSupport.
            CameraController.Instance.GetComponent<TouchInputController>().EnableCameraInputs(false);
            CameraController.Instance.MoveTo(_cameraMoveTo, 0.5f, OnCameraHasMoved);
        }
    }

    void OnCameraHasMoved()
    {
        Wait(_timeToWaitBeforeAirSupportPopup, DisplayPopupTutoAirSupportIncoming);
    }

    void DisplayPopupTutoAirSupportIncoming()
    {
        DisplayPopup(_popupTutoAirSupportIncoming, DisplayNarrativeAirSupport);
    }

    void DisplayNarrativeAirSupport()
    {
        // Napalm drops one second later, while camera input is restored immediately.
        Wait(1f, () => { AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM); });

        CameraController.Instance.GetComponent<TouchInputController>().EnableCameraInputs(true);
    }

    void OnStartExitScene()
    {
        WaveManager.SceneIsReadyEvent -= SceneIsReady;
        WaveManager.Instance.notAnyoneLeft -= NotAnyoneLeft;

        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _dedeLaBraiseRegisteredOnExitScene = false;
    }

    void OnlyOnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnlyOnStartExitScene;

        // Cleared only on a real scene exit; see the subscription in ExtraStart.
        _dedeLaBraise = false;
    }
}
