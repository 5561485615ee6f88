/*
 * Navigation stage that makes sure the persistent game singleton exists before a menu is shown.
 * The first entry hands off to the systems-init stage. Later entries instantiate the singleton
 * prefab if it is missing, slide the menu in from the top and enable an extra object. When the
 * singleton already exists, they only activate the menu and that object, without a transition.
 */
using UnityEngine;
using Valbezo;

public class ValbezoGameInitializerStage : AbstractStage
{
    public GameObject valbezoGamePrefab;

    [SerializeField]
    private UIPanel _menuToActivate;

    [SerializeField]
    private GameObject _objectToEnable;

    [SerializeField]
    private AbstractStage _systemsInitStage;

    /// <summary>
    /// Static, so the hand-off to the init stage happens once per process even if this stage is
    /// recreated.
    /// </summary>
    private static bool _isInitialized = false;
    protected override void OnEnterStage()
    {
        if (!_isInitialized)
        {
            _isInitialized = true;
            GoToInitStage();
        }
        else
        {
            if (!ValbezoGame.IsInitialized)
            {
                ValbezoDebug.Log("[ValbezoGameInitializer] ValbezoGame is not initialized yet, instanciate the prefab.");
                Instantiate(valbezoGamePrefab);

                if (_menuToActivate != null)
                {
                    NavigationManager.LaunchSwitchStatic(null, _menuToActivate, ETransitionType.FromTop);
                }

				if(_objectToEnable != null)
				{
					_objectToEnable.SetActive(true);
				}
            }
            else
            {
                ValbezoDebug.Log("[ValbezoGameInitializer] ValbezoGame has already been instanciated. Do not re-instantiate the prefab.");

                if (_menuToActivate != null)
                {
                    NavigationManager.SetActiveState(_menuToActivate.transform, true);
                }

                if (_objectToEnable != null)
                {
                    _objectToEnable.SetActive(true);
                }
            }
        }
    }

    void GoToInitStage()
    {
        LeaveStage();
        _systemsInitStage.EnterStage();
    }
}
