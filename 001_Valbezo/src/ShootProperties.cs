/*
 * Inspector-set shooting data for a character: prefabs, offsets, damage, cooldown, projectile
 * speed, and comma-separated fire, stand and hit animation names. Init must run before the
 * animation name members are used. It splits those strings into lists, moves tagged hit names into
 * a per-ammo dictionary and picks a first stand animation. The CurrentAnimationName setter plays
 * the animation on the character only while it is standing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShootProperties {
    
    #region INSPECTOR_VALUES
    [SerializeField]
    private GameObject _projectilePrefab;
    [SerializeField]
    private GameObject _hitBunkerFxPrefab;
    [SerializeField]
    private GameObject _fireFxPrefab;

    [SerializeField]
    private DamageProperties _damage = new DamageProperties();
    [SerializeField]
    private float _shootCooldown = 5f;
    [SerializeField]
    private Vector3 _projectileOffset = Vector3.zero;
    [SerializeField]
    private Vector3 _fireFxOffset = Vector3.zero;
    [SerializeField]
    private float _projectileSpeed = 300f;
    /// <summary>
    /// Init resets both spots to -1.
    /// </summary>
    [HideInInspector]
    public int shootSpot = -1;
    [HideInInspector]
    public int noStopShootSpot = -1;
    [HideInInspector]
    public NoStopShootZone noStopShootZone;
    public DestinationZone shootZoneDestination;

    [SerializeField]
    private float _timeOffsetSinceAnimationStart;


    /// <summary>
    /// Split on commas with no trimming, so "Fire01, Fire02" yields " Fire02" with a leading space.
    /// </summary>
    [SerializeField]
    private string _fireAnimationNames = "Fire01,Fire02";
    private List<string> _fireAnimationNamesList = new List<string>();
    [SerializeField]
    private string _standAnimationNames = "Idle01";
    private List<string> _standAnimationNamesList = new List<string>();
    [SerializeField]
    private string _hitAnimationNames = "Resist_Bullet02";
    private List<string> _hitAnimationNamesList = new List<string>();
    private Dictionary<AmmoType, string> _hitAnimationNamesDictionary = new Dictionary<AmmoType, string>();
    #endregion
    
    public DamageProperties DamageProperties {
        get {
            return _damage;
        }
    }

    public float ShootCooldown {
        get {
            return _shootCooldown;
        } set {
            _shootCooldown = value;
        }
    }
    
    public GameObject ProjectilePrefab {
        get {
            return _projectilePrefab;
        }
    }

    public Vector3 ProjectileOffset {
        get {
            return _projectileOffset;
        }
    }

    public GameObject HitBunkerFxPrefab {
        get {
            return _hitBunkerFxPrefab;
        }
    }

    public GameObject FireFxPrefab {
        get {
            return _fireFxPrefab;
        }
    }

    public Vector3 FireFxOffset {
        get {
            return _fireFxOffset;
        }
    }

    public float TimeOffsetSinceAnimationStart {
        get {
            return _timeOffsetSinceAnimationStart;
        }
    }

    public float ProjectileSpeed {
        get {
            return _projectileSpeed;
        }
    }
    

    /// <summary>
    /// A new random pick on every read, so two reads may differ. Before Init the list is empty and
    /// indexing it throws.
    /// </summary>
    public string FireAnimationName {
        get {
            return _fireAnimationNamesList[UnityEngine.Random.Range(0, _fireAnimationNamesList.Count)];
        }
    }

    public string StandAnimationName {
        get {
            return _standAnimationNamesList[UnityEngine.Random.Range(0, _standAnimationNamesList.Count)];
        }
    }

    /// <summary>
    /// Returns the tagged name for the ammo type if one exists, otherwise a random untagged name.
    /// </summary>
    public string HitAnimationName(AmmoType eAmmoType) {
        if (_hitAnimationNamesDictionary.ContainsKey(eAmmoType)) {
            return _hitAnimationNamesDictionary[eAmmoType];
        }
        return _hitAnimationNamesList[UnityEngine.Random.Range(0, _hitAnimationNamesList.Count)];
    }

    /// <summary>
    /// "Resist_Bullet02,[E_INCENDIARY]Burn01" leaves Resist_Bullet02 in the list and maps
    /// E_INCENDIARY to Burn01. Splitting on ']' gives "[E_INCENDIARY" and the name. A second
    /// E_INCENDIARY entry makes Dictionary.Add throw. If every entry is tagged, the untagged list
    /// ends up empty.
    /// </summary>
    private void InitHitAnimation() {
		_hitAnimationNamesList.AddRange(_hitAnimationNames.Split(','));

        List<string> itemsTags = _hitAnimationNamesList.FindAll(s => s.StartsWith("["));
        foreach(string item in itemsTags) {
          string[] itemNameAndTag = item.Split(']');
          if (itemNameAndTag[0] == "[E_INCENDIARY") {
            _hitAnimationNamesDictionary.Add(AmmoType.E_INCENDIARY, itemNameAndTag[1]);
          } else {
            ValbezoDebug.LogError("Unknown Tag \"" + itemNameAndTag[0] + "\", ignoring");
          }
        }
        _hitAnimationNamesList.RemoveAll(s => s.StartsWith("["));
    }

    private string _currentStandAnimationName = "Idle01";
    public string CurrentAnimationName {
        get {
            return _currentStandAnimationName;
        }
        // Acts only while the character is standing. A name that is already playing is restarted
        // with Rewind; any other name is cross-faded in over 0.1 s. In every other state the value
        // is ignored and not stored.
        set {
            Animation ch = _character != null ? _character.Child.animation : null;
            if (_character != null && _character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_STANDING) {
                if (ch.IsPlaying(value)) {
                    ch.Rewind();
                } else {
                    ch.CrossFade(value, 0.1f);
                }
                _currentStandAnimationName = value;
            }
        }
    }

    /// <summary>
    /// Picks the next random stand name without playing it.
    /// </summary>
    public void HasFinishStandCycle() {
        _currentStandAnimationName = StandAnimationName;
    }

    public void Init(Character character) {
        shootSpot = -1;
        noStopShootSpot = -1;
        _character = character;
		_fireAnimationNamesList.AddRange(_fireAnimationNames.Split(','));
		_standAnimationNamesList.AddRange(_standAnimationNames.Split(','));
        InitHitAnimation();

        _currentStandAnimationName = StandAnimationName;
    }

    private Character _character = null;
}
