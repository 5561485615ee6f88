/*
 * Registers this component with the in-game scene through a static accessor in Awake, exposes it
 * as Instance, and dismisses the accessor when destroyed.
 */
using UnityEngine;

public class MainLight : MonoBehaviour
{
    public GameObject lightPoint;
	
	private static InGameScene.InGameSceneAccessor _accessor = null;

    void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }

    public static MainLight Instance
    {
        get { return _accessor == null ? null : _accessor.InGameSceneInstance.MainLightInstance; }
    }

    private void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.MainLightInstance = this;
    }
}
