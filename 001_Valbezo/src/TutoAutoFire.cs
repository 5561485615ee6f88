/*
 * Grants automatic fire to the machine gun and flamethrower once the scene is ready, then shows a
 * popup after a delay and hands over to the next wave or tutorial. The static AutoFire flag stays
 * true from ExtraStart until the scene starts exiting or this object is destroyed, whichever comes
 * first.
 */
using UnityEngine;


public class TutoAutoFire : TutoManager
{
    [SerializeField]
    AbstractValbezoPopup _popupTutoAutoFire;

    [SerializeField]
    private float _timeBeforePopupTutoAutoFire = 5f;

    [SerializeField]
    Vector3 _cameraMoveTo = Vector3.zero;

    bool _autoFireRegisteredOnExitScene = false;

    /// <summary>
    /// Static so other code can query it without a reference; only ExtraStart sets it and only
    /// OnStartExitScene clears it.
    /// </summary>
    static bool _autoFire = false;
    public static bool AutoFire
    {
        get { return _autoFire; }
    }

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
        WaveManager.SceneIsReadyEvent -= SceneIsReady;
        // Runs the exit handler when the object is destroyed before the scene exit event, so the
        // subscription is removed and the flag cleared.
        if (_autoFireRegisteredOnExitScene)
        {
            OnStartExitScene();
        }
    }
 
    override protected void ExtraStart()
    {
        _autoFire = true;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _autoFireRegisteredOnExitScene = true;

        // If the scene is already ready the step runs at once; otherwise it waits for the event,
        // whose handler unsubscribes itself so it fires once.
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
        // A weapon with no instance is skipped rather than upgraded.
        var machineGun = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MACHINEGUN);
        if (machineGun != null)
        {
            machineGun.Upgrade(AbstractWeapon.EUpgradeType.E_AUTO_FIRE);
        }
        var flame = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_FLAMETHROWER);
        if (flame != null)
        {
            flame.Upgrade(AbstractWeapon.EUpgradeType.E_AUTO_FIRE);
        }

        Wait(_timeBeforePopupTutoAutoFire, DisplayAutoFirePopup);
    }

    void DisplayAutoFirePopup()
    {
        DisplayPopup(_popupTutoAutoFire, PopupDisplayed);
    }

    void PopupDisplayed()
    {
        TutoInstantiator.Instance.LaunchWaveOrNextTuto(true);
    }

    void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        // Cleared so ExtraDestroy does not run this handler a second time.
        _autoFireRegisteredOnExitScene = false;

        _autoFire = false;
    }
}
