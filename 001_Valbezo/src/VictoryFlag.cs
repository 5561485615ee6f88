/*
 * On a victorious mission end, shows one of two flag objects and plays its animation. The Russian
 * flag is chosen when the build enables it and the language is Russian. It subscribes to the
 * mission and scene-exit events in Awake and unsubscribes on scene exit or destruction, whichever
 * happens first.
 */
using UnityEngine;
using Valbezo;

public class VictoryFlag : MonoBehaviour
{
    [SerializeField]
    GameObject _russianFlag;
    [SerializeField]
    GameObject _normalFlag;

    /// <summary>
    /// Tracks whether the handlers are still attached, so that OnDestroy detaches them only if the
    /// scene-exit event has not already done so.
    /// </summary>
    bool _registeredOnExitScene=false;

    void OnDestroy()
    {
        if(_registeredOnExitScene) {
            OnStartExitScene();
        }
    }

    void Awake()
    {
		WaveManager.MissionHasFinishedEvent += MissionHasFinishedEvent;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene=true;
    }

    void OnStartExitScene()
    {
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		WaveManager.MissionHasFinishedEvent -= MissionHasFinishedEvent;
        _registeredOnExitScene=false;
    }

    void MissionHasFinishedEvent(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
        if (bVictory)
        {
            // The build variable must be exactly the string "true". Either flag object needs an
            // Animation component for Play to work.
            if (_russianFlag != null && PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.russianmapavailable") == "true" && ValbezoLocManager.GetActualLanguage() == SystemLanguage.Russian)
            {
                _russianFlag.SetActive(true);
                _russianFlag.GetComponent<Animation>().Play();
            }
            else if(_normalFlag != null)
            {
                _normalFlag.SetActive(true);
                _normalFlag.GetComponent<Animation>().Play();
            }
        }
    }
}
