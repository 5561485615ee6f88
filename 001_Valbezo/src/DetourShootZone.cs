/*
 * Shoot zone that adds each instance to the scene's detour list through one accessor shared by all
 * instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetourShootZone : ShootZone
{
    static InGameScene.InGameSceneAccessor _accessor = null;

    void OnDestroy()
    {
        if (_accessor != null)
        {
            // Destroying any instance dismisses the shared accessor, after which
            // DetourShootZoneList returns null until another instance awakes.
            _accessor.DismissAccessor();
        }

        _accessor = null;
    }

    public static List<DetourShootZone> DetourShootZoneList
    {
        get { return _accessor == null ? null : _accessor.InGameSceneInstance.DetourShootZoneList; }
    }

    protected override void ExtraAwake()
    {
        if (_accessor == null)
        {
            _accessor = InGameScene.GetInGameSceneAccessor();
        }

        _accessor.InGameSceneInstance.DetourShootZoneList.Add(this);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "DetourShootZone.png", false);
    }

    protected override void ExtraStart() { }
}
