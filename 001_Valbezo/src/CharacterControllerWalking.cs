/*
 * Moves a character along a ValbezoPath spline each unpaused frame, offset sideways within the
 * path's width, and decides what follows when it reaches the end. Update advances a distance
 * cursor through the spline iterator, then places and orients the transform. Once the cursor
 * passes the spline length, GoToNextPath picks one of four things: a destination zone, a routed
 * next path, a detour zone or a random next path. It then primes
 * CharacterControllerWalkingBetweenTwoPaths with the gap to cross and switches to it. Spline must
 * be assigned before the controller is enabled, since OnEnable subscribes to the current path's
 * destroyed event, which kills the character.
 */
using UnityEngine;

public class CharacterControllerWalking : AbstractCharacterController
{
    /// <summary>
    /// Path the character restarts from when a path has no next paths; only the Spline setter
    /// writes it.
    /// </summary>
    ValbezoPath _StartValbezoSpline;

    public ValbezoPath Spline
    {
        get { return _StartValbezoSpline; }
        // Assigning sets both the start and the current path and rewinds the cursor to 0. Doing it
        // while enabled logs an error and still applies the change. It writes the backing field
        // directly, so no destroyed-event subscription changes here.
        set
        {
            if (this.enabled)
            {
                ValbezoDebug.LogError("[CharacterControllerWalking] This should be called before setting the controller!");
            }
            _StartValbezoSpline = value;
            _CurValbezoSpline = value;
            ResetCurSpline();
        }
    }

    public ValbezoPath getCurrentValbezoPath()
    {
        return _CurValbezoSpline;
    }

    /// <summary>
    /// Iterator over the current path's spline, placed in that path's transform; ResetCurSpline
    /// rebuilds it for each new path.
    /// </summary>
    BaseSpline.SplineIterator m_IterSpline;
    public BaseSpline.SplineIterator IterSpline
    {
        get { return m_IterSpline; }
    }

    ValbezoPath _CurValbezoSpline;
    ValbezoPath CurValbezoSpline
    {
        get { return _CurValbezoSpline; }
        // While enabled, moves the destroyed-event subscription from the old path to the new one,
        // so only the path being walked can kill the character. When disabled, or when the old
        // path is null, only the field changes and OnEnable subscribes later.
        set
        {
            if (this.enabled && _CurValbezoSpline != null)
            {
                _CurValbezoSpline.ThisPathHasBeenDestroyed -= HasBeenDestroyedCallback;
                _CurValbezoSpline = value;
                if (_CurValbezoSpline != null)
                {
                    _CurValbezoSpline.ThisPathHasBeenDestroyed += HasBeenDestroyedCallback;
                }
            }
            else
            {
                _CurValbezoSpline = value;
            }
        }
    }

    /// <summary>
    /// Distance walked along the current spline, in the same units as Spline.Length; ResetCurSpline
    /// sets it back to 0.
    /// </summary>
    float m_CursorOnSpline;


    /// <summary>
    /// Sideways position as a fraction of half the path width: 1 puts the character SplineWidth/2
    /// to the right of the centre line, -1 as far to the left, and 0 on it.
    /// </summary>
    public float m_WidthOffset;

    public Vector3 m_Up = Vector3.up;

    void OnEnable()
    {
        character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_WALKING;
        CurValbezoSpline.ThisPathHasBeenDestroyed += HasBeenDestroyedCallback;
    }
    void OnDisable()
    {
        CurValbezoSpline.ThisPathHasBeenDestroyed -= HasBeenDestroyedCallback;
    }

    /// <summary>
    /// Dying with the path: the character is killed with building damages if the path it walks is
    /// destroyed.
    /// </summary>
    void HasBeenDestroyedCallback(ValbezoPath destroyedNode)
    {
        character.Kill(DamageProperties.buildingDamages);
    }

    void Update()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        Vector3 lastpos = transform.position;
        GoOnSpline();
        ProcessWalkAnimation(lastpos);
    }

    void GoOnSpline()
    {
        // Example: at Speed 3 and a 0.02 s frame, the cursor advances 0.06 along the spline.
        m_CursorOnSpline += character.speedProperties.Speed * Time.deltaTime;

        m_IterSpline.SetOffset(m_CursorOnSpline);

        Vector3 tangente = m_IterSpline.GetTangent();
        Vector3 position = m_IterSpline.GetPosition();

        // Rotating the tangent 90 degrees about Y gives the horizontal right-hand direction, e.g.
        // a tangent along +Z gives +X. With m_WidthOffset 0.5 and SplineWidth 4, the character
        // sits 1 unit to the right of the curve.
        Vector3 widthoffset = (Quaternion.Euler(0.0f, 90.0f, 0.0f) * tangente).normalized;
        transform.position = position + widthoffset * m_WidthOffset * CurValbezoSpline.SplineWidth * 0.5f;

        transform.rotation = Quaternion.LookRotation(tangente, m_Up);

        // End of path reached: GoToNextPath chooses what follows and usually hands control to the
        // transition controller.
        if (m_CursorOnSpline >= CurValbezoSpline.Spline.Length)
        {
            GoToNextPath();
        }
    }

    /// <summary>
    /// Puts the character at the end of the current spline at once. It then runs the same
    /// end-of-path handling as a normal frame, since the cursor now equals the length.
    /// </summary>
    public void GoDirectlyToEndSpline()
    {
        m_CursorOnSpline = CurValbezoSpline.Spline.Length;
        m_IterSpline.SetOffset(m_CursorOnSpline);

        Vector3 tangente = m_IterSpline.GetTangent();
        Vector3 position = m_IterSpline.GetPosition();

        Vector3 widthoffset = (Quaternion.Euler(0.0f, 90.0f, 0.0f) * tangente).normalized;
        transform.position = position + widthoffset * m_WidthOffset * CurValbezoSpline.SplineWidth * 0.5f;

        transform.rotation = Quaternion.LookRotation(tangente, m_Up);

        if (m_CursorOnSpline >= CurValbezoSpline.Spline.Length)
        {
            GoToNextPath();
        }
    }

    /// <summary>
    /// Position at the iterator's current offset, including the sideways width offset, computed as
    /// in GoOnSpline but without moving the transform. GoToNextPath calls it right after
    /// ResetCurSpline to get the start point of the new path.
    /// </summary>
    public Vector3 GetPosition()
    {
        Vector3 junk = m_IterSpline.GetPosition();
        Vector3 tangente = m_IterSpline.GetTangent();
        Vector3 widthoffset = (Quaternion.Euler(0.0f, 90.0f, 0.0f) * tangente).normalized;
        junk += widthoffset * (m_WidthOffset * CurValbezoSpline.SplineWidth * 0.5f);
        return junk;
    }

    void GoToNextPath()
    {
        // lastPos comes from a fresh reverse iterator over the finished spline in its own
        // transform; its distance to the new path's first point becomes the transition's mapping
        // length.
        BaseSpline.SplineIterator revit = CurValbezoSpline.Spline.GetReverseIterator();
        revit.SetTransform(CurValbezoSpline.transform);
        Vector3 lastPos = revit.GetPosition();

        // le chemin actuel mene-t-il a une DestinationZone
        ValbezoPath[] listNextPath = CurValbezoSpline.NextPaths;

        DestinationZone dest = null;

        // A destination zone is taken only if the character's own shootZoneDestination is among
        // this path's ShootZones.
        DestinationZone[] listShootZone = CurValbezoSpline.ShootZones;

        if (listShootZone.Length > 0)
        {
            foreach (DestinationZone iszone in listShootZone)
            {
                if (character.shootProperties.shootZoneDestination == iszone)
                {
                    dest = iszone;
                    break;
                }
            }
        }

        if (dest == null)
        {
            // Dead end with no next paths: the character restarts on the start path at cursor 0,
            // and the controller does not change.
            if (listNextPath.Length == 0)
            {
                CurValbezoSpline = _StartValbezoSpline;
                ResetCurSpline();
                return;
            }
            else
            {
                ValbezoPath previousPath = CurValbezoSpline;

                // Asks the path for the next path on the route to the current target zone's
                // m_DijsktraId; null means there is no route from here.
                CurValbezoSpline = CurValbezoSpline.ComputeNextDestination(character.shootProperties.shootZoneDestination.m_DijsktraId);

                // on prend une next path en fonction de la detour shoot zone
                if (CurValbezoSpline == null)
                {
                    // No route: the spot held at the old target is released first.
                    // DetourShootZoneList is then scanned in order, and the first zone with a free
                    // position that can be routed to gets a reserved spot and becomes the new
                    // target.
                    character.shootProperties.shootZoneDestination.CancelSpotReservation(character);

                    for (int i = 0; CurValbezoSpline == null && i < DetourShootZone.DetourShootZoneList.Count; ++i)
                    {
                        if (DetourShootZone.DetourShootZoneList[i].AvailablePositionCount > 0)
                        {
                            CurValbezoSpline = previousPath.ComputeNextDestination(DetourShootZone.DetourShootZoneList[i].m_DijsktraId);

                            if (null != CurValbezoSpline)
                            {
                                DetourShootZone.DetourShootZoneList[i].ReserveASpot(gameObject);
                                character.shootProperties.shootZoneDestination = DetourShootZone.DetourShootZoneList[i];
                            }
                        }
                    }

                    // If the route to the detour zone is this same path, the zone is entered from
                    // here instead of switching paths.
                    if (null != CurValbezoSpline && CurValbezoSpline == previousPath)
                    {
                        GoToDestinationZone(character.shootProperties.shootZoneDestination);

                        character.controller.SetNextController<CharacterControllerWalkingBetweenTwoPaths>();

                        return;
                    }
                    else if (CurValbezoSpline == null)
                    {
                        ValbezoDebug.LogError("[Path] The character " + gameObject + " was not able to find a DetourShootZone from " + previousPath);
                        // Fallback when no detour zone works: any next path at random, with the
                        // target zone left as it was after the cancel.
                        CurValbezoSpline = listNextPath[UnityEngine.Random.Range(0, listNextPath.Length)];
                    }
                }

                if (CurValbezoSpline == null)
                {
                    ValbezoDebug.LogError("[Path] Following Path Undefined !");
                    return;
                }
                
                // New path: the cursor goes back to 0 and the iterator is rebuilt, so GetPosition
                // below returns the start of the new path with the width offset.
                ResetCurSpline();
                
                Vector3 firstPos = m_IterSpline.GetPosition();

                CharacterControllerWalkingBetweenTwoPaths ccwbtp = character.controller.GetController<CharacterControllerWalkingBetweenTwoPaths>();
                // The transition walks from the current transform to that point, facing the new
                // tangent on arrival. The mapping length is the gap between the two path ends, so
                // the crossing takes gap / Speed seconds: a 2 unit gap at Speed 4 takes 0.5 s,
                // whatever the sideways offset adds.
                ccwbtp.Init(GetPosition(), m_IterSpline.GetTangent(), (firstPos - lastPos).magnitude);

                // Tunnel enter and leave messages are sent independently, so moving from one
                // tunnel path to another sends both.
                if (CurValbezoSpline.PathType == ValbezoPath.ValbezoPathType.E_TunnelPath)
                {
                    character.SendMessage("OnTunnelEnter", SendMessageOptions.DontRequireReceiver);
                }

                if (previousPath.PathType == ValbezoPath.ValbezoPathType.E_TunnelPath)
                {
                    character.SendMessage("OnTunnelLeave", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            GoToDestinationZone(dest);
        }

        // Reached after a routed or random next path and after entering a destination zone; the
        // dead-end restart and the null-path error return before it.
        character.controller.SetNextController<CharacterControllerWalkingBetweenTwoPaths>();
    }

    /// <summary>
    /// The zone supplies the point to walk to, and the character arrives facing the Bunker on the
    /// horizontal plane. The mapping length equals the straight distance, so the crossing runs at
    /// normal Speed.
    /// </summary>
    void GoToDestinationZone(DestinationZone destZone)
    {
        Vector3 newDest = destZone.CharacterEntersTheDestinationZone(gameObject);
        Vector3 previousDest = this.transform.position;
        CharacterControllerWalkingBetweenTwoPaths ccwbtp = character.controller.GetController<CharacterControllerWalkingBetweenTwoPaths>();
        Vector3 directionAtDest = Bunker.Instance.transform.position - newDest;
        directionAtDest.y = 0;
        ccwbtp.Init(newDest, directionAtDest.normalized, (newDest - previousDest).magnitude);
    }

    /// <summary>
    /// Must run after CurValbezoSpline changes: it puts the cursor at 0 and builds a new iterator
    /// in the new path's transform.
    /// </summary>
    void ResetCurSpline()
    {
        m_CursorOnSpline = 0;
        m_IterSpline = CurValbezoSpline.Spline.GetIterator();
        m_IterSpline.SetTransform(CurValbezoSpline.transform);
    }

    /// <summary>
    /// Freezes the current walk animation while paused; SpecificOnResume sets its speed back to 1.
    /// </summary>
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
