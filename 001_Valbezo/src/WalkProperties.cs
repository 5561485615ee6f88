/*
 * Walk animation settings for a character: comma-separated walk and hit names, distance per frame,
 * and teleport animation names. Init splits the name lists, picks a random walk name and derives
 * _timePerMeterFrame from distancePerFrame, the character's z scale and the walk clip's frame
 * rate. AbstractCharacterController multiplies that value by the measured speed to set the walk
 * clip's playback speed. The CurrentAnimationName setter acts only while the character is walking.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WalkProperties {

    #region INSPECTOR_VALUES
    [HideInInspector]
    public float _timePerMeterFrame;
    [SerializeField]
    private string _walkAnimationNames = "Walk";
    private List<string> _walkAnimationNamesList = new List<string>();
    [SerializeField]
    private string _hitAnimationNames = "Resist_Bullet01";
    private List<string> _hitAnimationNamesList = new List<string>();
    private Dictionary<AmmoType, string> _hitAnimationNamesDictionary = new Dictionary<AmmoType, string>();
    [SerializeField]
    private float _distancePerFrame = 0.1875f;
    [SerializeField]
    private string _enterTeleportAnimationName = "Die_Fall";
    [SerializeField]
    private string _leaveTeleportAnimationName = "Die_Fall";
    #endregion

    public string WalkAnimationName {
        get {
            return _walkAnimationNamesList[Random.Range(0, _walkAnimationNamesList.Count)];
        }
    }

    /// <summary>
    /// Uses the same tagged scheme as in ShootProperties: an entry such as "[E_INCENDIARY]Name"
    /// maps to that ammo type, and other entries are picked at random.
    /// </summary>
    public string HitAnimationName(AmmoType eAmmoType) {
        if (_hitAnimationNamesDictionary.ContainsKey(eAmmoType)) {
            return _hitAnimationNamesDictionary[eAmmoType];
        }
        return _hitAnimationNamesList[Random.Range(0, _hitAnimationNamesList.Count)];
    }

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

    public float distancePerFrame {
        get {
            return _distancePerFrame;
        }
    }

    public float timePerMeterFrame {
        get {
            return _timePerMeterFrame;
        }
    }

    public string EnterTeleportAnimationName {
        get {
            return _enterTeleportAnimationName;
        }
    }

    public string LeaveTeleportAnimationName {
        get {
            return _leaveTeleportAnimationName;
        }
    }

    private string _currentWalkAnimationName;
    public string CurrentAnimationName {
        get {
            return _currentWalkAnimationName;
        }
        set {
			Animation ch = _character != null ? _character.Child.animation : null;
            // Acts only while walking. A name already playing is rewound, any other is cross-faded
            // over 0.1 s; otherwise the value is ignored.
            if (_character != null && _character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING) {
	            if (ch.IsPlaying(value)) {
	                ch.Rewind();
	            } else {
                    ch.CrossFade(value, 0.1f);
	            }
	            _currentWalkAnimationName = value;
            }
        }
    }

    /// <summary>
    /// Stores a new random walk name without playing it and returns it for the caller to play.
    /// </summary>
    public string HasFinishWalkCycle() {
        _currentWalkAnimationName = WalkAnimationName;
        return _currentWalkAnimationName;
    }

    public void Init(Character character) {
        _character = character;
        _walkAnimationNamesList.AddRange(_walkAnimationNames.Split(','));
        InitHitAnimation();
		_currentWalkAnimationName = WalkAnimationName;

        float characterScale = character.transform.localScale.z;

        //adapte le temps d'une frame de la scale du perso et le temps par frame
        //http://docs.unity3d.com/Documentation/ScriptReference/AnimationState-time.html
        float framePerSecond = 30.0f;
        // Falls back to 30 fps when no state exists for the current walk name.
        AnimationState currentWalkAnimationState = character.Child.animation[character.walkProperties.CurrentAnimationName];
        if (currentWalkAnimationState != null)
        {
            framePerSecond = currentWalkAnimationState.clip.frameRate;
        }
        // With 0.1875 × scale 1 × 30 fps, the clip covers 5.625 units per second at speed 1, so
        // this is about 0.178. Walking at 11.25 units/s then gives a playback speed of 2.
        _timePerMeterFrame = 1f / (distancePerFrame * characterScale * framePerSecond);
    }

    private Character _character = null;
}
