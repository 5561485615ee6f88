/*
 * Base for zones with a fixed set of positions, read from the EditablePointArray, that characters
 * first reserve and then occupy. Availability is tracked as a set of free spot indices plus a
 * count of reservations, so a spot can be promised before the character arrives. Reserving
 * subscribes the zone to the character's events, and a death gives back either the reservation or
 * the occupied spot. Awake and Start raise and lower a WaveManager counter of zones awakened but
 * not started, then call ExtraAwake and ExtraStart for subclasses.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(EditablePointArray))]
public abstract class DestinationZone : MonoBehaviour
{
    public enum EDestinationZoneType
    {
        E_SHOOT_ZONE_TYPE_NONE,
        E_SHOOT_ZONE_TYPE_EASY,
        E_SHOOT_ZONE_TYPE_MEDIUM,
        E_SHOOT_ZONE_TYPE_HARD,
        E_SHOOT_ZONE_TYPE_ENDLESS_HARD
    };

    protected struct ShootSpot
    {
        public Vector3 position;
        public GameObject character;
    }

    [SerializeField]
    EDestinationZoneType _shootZoneType = EDestinationZoneType.E_SHOOT_ZONE_TYPE_NONE;

    [SerializeField]
    Character.ECharacterClass _characterClass;

    protected ShootSpot[] m_shootSpots = null;
    protected HashSet<int> _availableShootSpots = new HashSet<int>();
    /// <summary>
    /// Reservations not yet turned into occupied spots; subtracted from the free count in
    /// AvailablePositionCount.
    /// </summary>
    protected int _reservedPosition = 0;

    public int m_DijsktraId = -1;

    public EDestinationZoneType ShootZoneType
    {
        get { return _shootZoneType; }
    }

    public Character.ECharacterClass CharacterClass
    {
        get { return _characterClass; }
    }

    /// <summary>
    /// Example: 4 points with 1 occupied and 2 reserved gives 3 - 2 = 1.
    /// </summary>
    public int AvailablePositionCount { get { return _availableShootSpots.Count - _reservedPosition; } }

    // Use this for initialization
    void Awake()
    {
        ++WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;

        EditablePointArray array = GetComponent<EditablePointArray>();

        array.GameObjectChildren = false;

        m_shootSpots = new ShootSpot[array.Count];

        int count = 0;
        foreach (Vector3 point in array)
        {
            m_shootSpots[count].position = point;
            m_shootSpots[count].character = null;
            _availableShootSpots.Add(count);
            ++count;
        }

        ExtraAwake();
    }

    void Start()
    {
        --WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;

        ExtraStart();
    }

    protected virtual void ExtraAwake() { }
    protected virtual void ExtraStart() { }
    /// <summary>
    /// Only raises the count; no index is chosen until the character enters, and the event
    /// subscription lets a death before then release the reservation.
    /// </summary>
    public void ReserveASpot(GameObject character)
    {
        if (AvailablePositionCount > 0)
        {
            _reservedPosition++;
            Character characterComponent = character.GetComponent<Character>();
            characterComponent.SomethingHappenToThisCharacter += SomethingHappenedToACharacterInTheShootingZone;
        }
        else
        {
            //should not happen
            ValbezoDebug.LogError("There is no available position in this shoot zone!");
        }
    }

    public void CancelSpotReservation(Character ch)
    {
        _reservedPosition--;
        ch.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
    }

    public virtual Vector3 CharacterEntersTheDestinationZone(GameObject character)
    {
        ValbezoDebug.Log("CharacterEntersTheDestinationZone");
        return Vector3.zero;
    }

    public void SomethingHappenedToACharacterInTheShootingZone(GameObject character, Character.ECharacterEventType eEventType)
    {
        if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_TYPE_DIES)
        {
            Character characterComponent = character.GetComponent<Character>();
            characterComponent.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
            characterComponent.Covered = false;

            // -1 means the character reserved but never entered, so only the reservation count is
            // given back.
            if (characterComponent.shootProperties.shootSpot == -1)
            {
                _reservedPosition--;
            }
            else
            {
                int position = characterComponent.shootProperties.shootSpot;
                m_shootSpots[position].character = null;
                _availableShootSpots.Add(position);
                characterComponent.shootProperties.shootSpot = -1;
            }
        }
    }
    protected Vector3 BlockAnEmptyPosition(GameObject character)
    {
        // Takes whichever index the hash set enumerates first, an order that is not guaranteed;
        // callers must make sure the set is not empty.
        var iter = _availableShootSpots.GetEnumerator();
        iter.MoveNext();
        int rand = iter.Current;

        Character characterComponent = character.GetComponent<Character>();
        // Storing the index on the character lets the death handler free exactly this spot.
        characterComponent.shootProperties.shootSpot = rand;
        _availableShootSpots.Remove(rand);

        m_shootSpots[rand].character = character;

        ShootSpot spot = m_shootSpots[rand];

        return spot.position;
    }
}
