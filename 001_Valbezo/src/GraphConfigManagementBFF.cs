/*
 * Answers, for each graphics feature, whether it is on at the device's current quality level.
 * Every public property goes through GenericGetter, which first re-reads the level from the
 * quality system and points the shared CurrentUsedConfig field at the matching flag table, then
 * looks the feature up there. Because the level is re-read on every call, a quality change takes
 * effect on the next read without any setup call. Only the native camera flag adds a platform
 * check on top of the table.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

public static class GraphConfigManagementBFF {
    /// <summary>
    /// Keys of every quality table; each table below lists all eleven members, so a lookup only
    /// misses if a member is added without a table entry.
    /// </summary>
    enum BFFGraphElement {
        Cocotte,     // Cocotte animation
        Water,
        SpriteShadow,
        SoldierSecondMesh,
        GrassBillBoard,
        TerrainHighDef,
        Fog,
        NativeCamera,
        NativeTextureRes,
        LightHighDef,
        ActiveProjector
    }

    public static bool CocotteActivated {
        get {
            return GenericGetter(BFFGraphElement.Cocotte);
        }
    }

    public static bool SpriteShadowActivated {
        get {
            return GenericGetter(BFFGraphElement.SpriteShadow);
        }
    }

    public static bool SoldierSecondMeshActivated {
        get {
            return GenericGetter(BFFGraphElement.SoldierSecondMesh);
        }
    }

    public static bool WaterActivated {
        get {
            return GenericGetter(BFFGraphElement.Water);
        }
    }
    public static bool GrassActivated {
        get {
            return GenericGetter(BFFGraphElement.GrassBillBoard);
        }
    }
    public static bool TerrainHighDef {
        get {
            return GenericGetter(BFFGraphElement.TerrainHighDef);
        }
    }

    public static bool FogActivated {
        get {
            return GenericGetter(BFFGraphElement.Fog);
        }
    }

    public static bool NativeCamera {
        get {
            // On Android, only device models named in the list consult the quality table, and
            // every other Android model always gets true whatever the level; off Android the table
            // decides.
            if (Application.platform == RuntimePlatform.Android) {
                if (_AndroidModelWithRenderTextureCamera.Contains(SystemInfo.deviceModel)) {
                    return GenericGetter(BFFGraphElement.NativeCamera);
                } else
                    return true;
            }

            return GenericGetter(BFFGraphElement.NativeCamera);
        }
    }

    public static bool NativeTextureRes {
        get {
            return GenericGetter(BFFGraphElement.NativeTextureRes);
        }
    }

    public static bool LightHighDef {
        get {
            return GenericGetter(BFFGraphElement.LightHighDef);
        }
    }

    public static bool ActiveProjector {
        get {
            return GenericGetter(BFFGraphElement.ActiveProjector);
        }
    }

    /// <summary>
    /// A feature missing from the current table reads as false, since result keeps its false start
    /// when TryGetValue fails.
    /// </summary>
    private static bool GenericGetter(BFFGraphElement elem) {
        // Must run before the lookup so the table matches the quality level at the moment of this
        // call.
        GetConfigFromPlatform();
        bool result = false;
        if (CurrentUsedConfig.TryGetValue(elem, out result))
            return result;
        else
            return result;
    }

    /// <summary>
    /// Compared exactly, case included, against SystemInfo.deviceModel.
    /// </summary>
    private static List<string> _AndroidModelWithRenderTextureCamera = new List<string>() { "asus Transformer TF101", "asus Nexus 7" };

    /// <summary>
    /// Shared by every getter and reassigned on each call by GetConfigFromPlatform.
    /// </summary>
    private static Dictionary<BFFGraphElement, bool> CurrentUsedConfig = UltraHighConfigDesc;

    static private Dictionary<BFFGraphElement, bool> UltraHighConfigDesc = new Dictionary<BFFGraphElement, bool>() {
        {BFFGraphElement.Cocotte, true},
        {BFFGraphElement.Water, true},
        {BFFGraphElement.SpriteShadow, true},
        {BFFGraphElement.SoldierSecondMesh, true},
        {BFFGraphElement.GrassBillBoard, true},
        {BFFGraphElement.TerrainHighDef, true },
        {BFFGraphElement.Fog, true},
        {BFFGraphElement.NativeCamera, true},
        {BFFGraphElement.NativeTextureRes, true},
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true }
    };

    /// <summary>
    /// Holds the same flags as the ultra-high table, as does the normal-plus table; the levels only
    /// start to differ at normal.
    /// </summary>
    static private Dictionary<BFFGraphElement, bool> HighConfigDesc = new Dictionary<BFFGraphElement, bool>() {
        {BFFGraphElement.Cocotte, true},
        {BFFGraphElement.Water, true},
        {BFFGraphElement.SpriteShadow, true},
        {BFFGraphElement.SoldierSecondMesh, true},
        {BFFGraphElement.GrassBillBoard, true},
        {BFFGraphElement.TerrainHighDef, true },
        {BFFGraphElement.Fog, true},
        {BFFGraphElement.NativeCamera, true},
        {BFFGraphElement.NativeTextureRes, true},
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true }
    };

    static private Dictionary<BFFGraphElement, bool> NormalPlusConfigDesc = new Dictionary<BFFGraphElement, bool>() {
        {BFFGraphElement.Cocotte, true},
        {BFFGraphElement.Water, true},
        {BFFGraphElement.SpriteShadow, true},
        {BFFGraphElement.SoldierSecondMesh, true},
        {BFFGraphElement.GrassBillBoard, true},
        {BFFGraphElement.TerrainHighDef, true },
        {BFFGraphElement.Fog, true},
        {BFFGraphElement.NativeCamera, true},
        {BFFGraphElement.NativeTextureRes, true},
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true }
    };

    /// <summary>
    /// Differs from the higher levels only by turning off grass billboards and high-definition
    /// terrain.
    /// </summary>
    static private Dictionary<BFFGraphElement, bool> NormalConfigDesc = new Dictionary<BFFGraphElement, bool>() {
        {BFFGraphElement.Cocotte, true},
        {BFFGraphElement.Water, true},
        {BFFGraphElement.SpriteShadow, true},
        {BFFGraphElement.SoldierSecondMesh, true},
        {BFFGraphElement.GrassBillBoard, false},
        {BFFGraphElement.TerrainHighDef, false},
        {BFFGraphElement.Fog, true},
        {BFFGraphElement.NativeCamera, true},
        {BFFGraphElement.NativeTextureRes, true},
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true }
    };

    /// <summary>
    /// Keeps Cocotte, the soldier second mesh and the native camera; every other feature is off.
    /// </summary>
    static private Dictionary<BFFGraphElement, bool> LowConfigDesc = new Dictionary<BFFGraphElement, bool>() {
        {BFFGraphElement.Cocotte, true},
        {BFFGraphElement.Water, false},
        {BFFGraphElement.SpriteShadow, false},
        {BFFGraphElement.SoldierSecondMesh, true},
        {BFFGraphElement.GrassBillBoard, false},
        {BFFGraphElement.TerrainHighDef, false},
        {BFFGraphElement.Fog, false},
        {BFFGraphElement.NativeCamera, true},
        {BFFGraphElement.NativeTextureRes, false},
        {BFFGraphElement.LightHighDef, false },
        {BFFGraphElement.ActiveProjector, false }
    };

    /// <summary>
    /// Only Cocotte stays on here, so it is on at every level.
    /// </summary>
    static private Dictionary<BFFGraphElement, bool> UltraLowConfigDesc = new Dictionary<BFFGraphElement, bool>() {
        {BFFGraphElement.Cocotte, true},
        {BFFGraphElement.Water, false},
        {BFFGraphElement.SpriteShadow, false},
        {BFFGraphElement.SoldierSecondMesh, false},
        {BFFGraphElement.GrassBillBoard, false},
        {BFFGraphElement.TerrainHighDef, false},
        {BFFGraphElement.Fog, false},
        {BFFGraphElement.NativeCamera, false},
        {BFFGraphElement.NativeTextureRes, false},
        {BFFGraphElement.LightHighDef, false },
        {BFFGraphElement.ActiveProjector, false }
    };

    /// <summary>
    /// Picks a table by reference, so nothing is copied and the tables themselves are never
    /// modified.
    /// </summary>
    static void GetConfigFromPlatform() {
        Valbezo.QualityConfig q = Valbezo.QualityConfigSystem.Instance.CurrentConfig;

        switch (q) {
            case Valbezo.QualityConfig.HighConfig:
                CurrentUsedConfig = HighConfigDesc;
                break;
            case Valbezo.QualityConfig.UltraHighConfig:
                CurrentUsedConfig = UltraHighConfigDesc;
                break;
            case Valbezo.QualityConfig.NormalConfig:
                CurrentUsedConfig = NormalConfigDesc;
                break;
            case Valbezo.QualityConfig.NormalPlusConfig:
                CurrentUsedConfig = NormalPlusConfigDesc;
                break;
            case Valbezo.QualityConfig.LowConfig:
                CurrentUsedConfig = LowConfigDesc;
                break;
            case Valbezo.QualityConfig.UltraLowConfig:
                CurrentUsedConfig = UltraLowConfigDesc;
                break;
            // An unlisted level only logs an error and leaves CurrentUsedConfig on the table it
            // already held.
            default: ValbezoDebug.LogError("[GraphConfig] config Not Set ! " + q);
                break;
        }
    }
}
