/*
 * Destination zone that gives an arriving climber a free spot, marks it covered or not from the
 * zone setting, and registers itself with WaveManager on start.
 */
using UnityEngine;

public class ClimberZone : DestinationZone
{
    [SerializeField]
    bool isCover = false;
    public override Vector3 CharacterEntersTheDestinationZone(GameObject character)
    {
        if (_availableShootSpots.Count > 0)
        {
            Character characterComponent = character.GetComponent<Character>();
            characterComponent.Covered = isCover;

            // The character is expected to hold a reservation from ReserveASpot, which becomes an
            // occupied spot here.
            _reservedPosition--;
            return BlockAnEmptyPosition(character);
        }
        
        // error msg
        ValbezoDebug.LogError("There is no available position in this shoot zone!");

        return m_shootSpots[0].position;
    }

    protected override void ExtraStart()
    {
        WaveManager wave = WaveManager.Instance;

        if(wave != null)
        {
            wave.registerADestinationZone(this);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "ClimberDest.jpg",false);
    }
}
