/*
 * Zone that gives a character a free spot as it passes, with no reservation, and takes it back
 * when the character leaves. The spot and zone are recorded in the character's noStopShootSpot and
 * noStopShootZone fields, apart from the shootSpot used by the base class. The editor gizmo links
 * the zone to the point the next path's spline iterator gives after Reset.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(EditablePointArray))]
public class NoStopShootZone : DestinationZone
{
    [SerializeField]
    ValbezoPath _nextPath = null;
    public ValbezoPath nextPath { get { return _nextPath; } }


    public Vector3 CharacterEntersTheShootZone(GameObject character)
    {
        if (_availableShootSpots.Count > 0)
        {
            Character characterComponent = character.GetComponent<Character>();

            // Subscribed so the base handler hears of the character's death while the spot is
            // held.
            characterComponent.SomethingHappenToThisCharacter += SomethingHappenedToACharacterInTheShootingZone;

            return BlockAnEmptyPosition(character);
        }
        else
        {
            // error msg
            ValbezoDebug.LogError("There is no available position in this shoot zone!");

            return Vector3.zero;
        }
    }


    /// <summary>
    /// Expects the character to hold a spot in this zone; the index is read from noStopShootSpot
    /// before the fields are cleared.
    /// </summary>
    public void CharacterLeaveTheShootZone(GameObject character)
    {
        Character characterComponent = character.GetComponent<Character>();
        characterComponent.SomethingHappenToThisCharacter -= SomethingHappenedToACharacterInTheShootingZone;
        characterComponent.Covered = false;

        int position = characterComponent.shootProperties.noStopShootSpot;
        m_shootSpots[position].character = null;
        characterComponent.shootProperties.noStopShootSpot = -1;
        characterComponent.shootProperties.noStopShootZone = null;
        _availableShootSpots.Add(position);
    }


    /// <summary>
    /// Hides the base method with new, so only calls made inside this class reach this version.
    /// </summary>
    new Vector3 BlockAnEmptyPosition(GameObject character)
    {
        var iter = _availableShootSpots.GetEnumerator();
        iter.MoveNext();
        int rand = iter.Current;

        Character characterComponent = character.GetComponent<Character>();
        characterComponent.shootProperties.noStopShootSpot = rand;
        characterComponent.shootProperties.noStopShootZone = this;
        _availableShootSpots.Remove(rand);

        m_shootSpots[rand].character = character;

        ShootSpot spot = m_shootSpots[rand];

        return spot.position;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "NoStopShootZone.png", false);
    }

    void OnDrawGizmosSelected()
    {
        if (_nextPath != null)
        {
            BaseSpline.SplineIterator nextPathEnd = _nextPath.Spline.GetIterator();
            nextPathEnd.Reset();
            // The spline position is treated as relative to the path, so the path's transform
            // position is added.
            Vector3 nextPathPosition = nextPathEnd.GetPosition() + _nextPath.transform.position;

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, nextPathPosition);

            Gizmos.color = Color.red;
            Gizmos.DrawCube(nextPathPosition, Vector3.one);
        }
    }
}
