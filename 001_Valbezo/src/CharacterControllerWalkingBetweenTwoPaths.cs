/*
 * Walks the character in a straight line from where it stands to a target point, blending its
 * rotation in three phases, then hands control to shooting or walking. Init records the start, the
 * end, the facing on arrival and a mapping length that sets how long the crossing takes. Each
 * unpaused frame, Update advances a walked distance and lerps position and rotation by its
 * fraction t of the straight length. While active, it kills the character if the walking
 * controller's current path is destroyed.
 */
using UnityEngine;

public class CharacterControllerWalkingBetweenTwoPaths : AbstractCharacterController
{
    Vector3 m_vDestination, m_vComingFrom, m_vNextTangeant;

    Quaternion m_ComingFromRotation;
    Quaternion m_DirectionRotation;
    Quaternion m_DestinationRotation;

    float m_coeffFromToDirectionRotation;
    float m_coeffDirectionToDestinationRotation;

    float m_fLength, m_fInvertLength;

    /// <summary>
    /// Stored as an inverse. The walked distance grows by Speed * dt * m_fLength / MappingLength,
    /// so the crossing lasts MappingLength / Speed seconds whatever the real distance.
    /// </summary>
    float m_fInvertMappingLength;
    public float MappingLength
    {
        get { return 1.0f/m_fInvertMappingLength; }
        set { m_fInvertMappingLength = 1.0f/value; }
    }
    float m_fWalkedDistance;

    /// <summary>
    /// Degrees of turn that would use the whole crossing; smaller turns take a proportionally
    /// smaller share of t.
    /// </summary>
    public float minRotationSpeed = 200.0f;

    /// <summary>
    /// Restarts toward the same destination and arrival facing from the current position, with the
    /// remaining distance as mapping length, so the crossing runs at normal speed.
    /// </summary>
    public void InitAfterClimbing()
    {
        Init(m_vDestination,m_vNextTangeant,(transform.position-m_vDestination).magnitude);
    }

    public void Init(Vector3 destination, Vector3 directionAtDestination, float mappingLength)
    {
        m_fWalkedDistance = 0.0f;
        MappingLength = mappingLength;

        m_vNextTangeant = directionAtDestination;
        m_vDestination = destination;
        m_vComingFrom = transform.position;

        Vector3 vdirection = m_vDestination - m_vComingFrom;
        m_fLength = vdirection.magnitude;
        m_fInvertLength = 1.0f / m_fLength;

        m_ComingFromRotation = transform.rotation;
        m_DirectionRotation = Quaternion.LookRotation(vdirection, Vector3.up);
        m_DestinationRotation = Quaternion.LookRotation(m_vNextTangeant, Vector3.up);

        // Each turn gets a share of t proportional to its angle. Example: 90 and 60 degree turns
        // give 0.45 and 0.3, so from t 0 to 0.45 the character turns toward the travel direction,
        // from 0.45 to 0.7 it holds that direction, and from 0.7 to 1 it turns to the arrival
        // facing.
        m_coeffFromToDirectionRotation = Quaternion.Angle(m_ComingFromRotation, m_DirectionRotation) / minRotationSpeed;
        m_coeffDirectionToDestinationRotation = Quaternion.Angle(m_DirectionRotation, m_DestinationRotation) / minRotationSpeed;
        float tot = m_coeffFromToDirectionRotation + m_coeffDirectionToDestinationRotation;
        // If both turns together need more than the whole crossing, they are scaled to fit. For
        // example, 0.9 and 0.6 become 0.6 and 0.4, so the first turn ends exactly where the second
        // begins.
        if (tot > 1.0f)
        {
            m_coeffFromToDirectionRotation /= tot;
            m_coeffDirectionToDestinationRotation /= tot;
        }
        // From here on, this field holds the t at which the second turn starts.
        m_coeffDirectionToDestinationRotation = 1.0f - m_coeffDirectionToDestinationRotation;
    }

#region Unity Event

    void OnEnable ()
    {
        character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_WALKING;
        // Subscribes to the path the walking controller currently holds, which GoToNextPath has
        // already switched to the next path before this controller takes over.
        character.controller.GetController<CharacterControllerWalking>().getCurrentValbezoPath().ThisPathHasBeenDestroyed
            += PathHasBeenDestroyedCallback;
	}

    void OnDisable()
    {
        character.controller.GetController<CharacterControllerWalking>().getCurrentValbezoPath().ThisPathHasBeenDestroyed
            -= PathHasBeenDestroyedCallback;
    }

    void PathHasBeenDestroyedCallback(ValbezoPath destroyedNode)
    {
        character.Kill(DamageProperties.buildingDamages);
    }

	void Update ()
    {
        if (InGameScene.Paused)
        {
            return;
         }
        Vector3 lastpos = transform.position;
        GoOnNextPath();
        ProcessWalkAnimation(lastpos);       
	}

#endregion

    void GoOnNextPath()
    {
        // Start and end coincide (Vector3 == tolerates tiny differences), so there is nothing to
        // walk and the zero length would make the inverse infinite.
        if (m_vComingFrom == m_vDestination)
        {
            FinishGoOnNextPath();
            return;
        }

        // Example: mapping length 2, real distance 2.5 and Speed 1 make the distance grow 1.25 per
        // second, so t reaches 1 after 2 s.
        m_fWalkedDistance += character.speedProperties.Speed * Time.deltaTime *m_fLength * m_fInvertMappingLength;

        float t = m_fWalkedDistance * m_fInvertLength;

        transform.position = Vector3.Lerp(m_vComingFrom, m_vDestination, t);
        
        Quaternion rot = m_DirectionRotation;

        if (t <= m_coeffFromToDirectionRotation)
        {
            rot = Quaternion.Lerp(m_ComingFromRotation, m_DirectionRotation, t / m_coeffFromToDirectionRotation);
        }
        else if( t >= m_coeffDirectionToDestinationRotation)
        {
            rot = Quaternion.Lerp(m_DirectionRotation, m_DestinationRotation, (t- m_coeffDirectionToDestinationRotation) / (1.0f - m_coeffDirectionToDestinationRotation));
        }
        transform.rotation = rot;


        // Vector3.Lerp and Quaternion.Lerp clamp t, so the last frame lands exactly on the
        // destination and its facing before the next controller is chosen.
        if (t >= 1.0f)
        {
            FinishGoOnNextPath();
        }
    }

    void FinishGoOnNextPath()
    {
        // A shoot spot or no-stop shoot spot index of 0 or more sends the character to shooting;
        // otherwise it resumes walking on its path.
        if (character.shootProperties.shootSpot >= 0 || character.shootProperties.noStopShootSpot>=0)
        {
            character.controller.SetNextController<CharacterControllerShooting>();
        }
        else
        {
            character.controller.SetNextController<CharacterControllerWalking>();
        }
    }

    public override void SpecificOnPause()
    {
        if (character != null)
        {
            if (character.Child != null)
            {
                character.Child.animation[character.walkProperties.CurrentAnimationName].speed = 0.0f;
            }
        }
    }

    public override void SpecificOnResume()
    {
        if (character != null)
        {
            if (character.Child != null)
            {
                character.Child.animation[character.walkProperties.CurrentAnimationName].speed = 1.0f;
            }
        }
    }
}
