/*
 * Holds a character's base speed. Speed reads 0 while Frozen, otherwise the base speed times a
 * static ratio shared by every instance, for example 20 × 0.5 = 10.
 */
using UnityEngine;

[System.Serializable]
public class SpeedProperties {
    
    #region INSPECTOR_VALUES
    [SerializeField]
    private float _speed = 20f;  
    #endregion

    private static float _speedRatioFromSuperPowerAnimation = 1f;
    public static float SpeedRatioFromSuperPowerAnimation {
        get {
            return _speedRatioFromSuperPowerAnimation;
        } set {
            _speedRatioFromSuperPowerAnimation = value;
        }
    }

    private bool _frozen = false;
    public bool Frozen {
        get {
            return _frozen;
        } set {
            _frozen = value;
        }
    }

    public float Speed {
        get {
            return _frozen ? 0 : _speed * _speedRatioFromSuperPowerAnimation;
        }
    }
}
