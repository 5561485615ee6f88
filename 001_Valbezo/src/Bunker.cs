/*
 * Models the player's base as a damageable object with a shield layer over its hit points. It
 * swaps between three visual variants as health falls and exposes the current instance through a
 * scene accessor. Awake registers the instance with the scene and subscribes to pause, resume,
 * scene-exit and crate-reward events. It then hides the damaged and critical variants and loads
 * hit points and shield before syncing the visual state. Hit drains the shield before hit points,
 * HitLife skips the shield, and Heal tops up hit points and passes the surplus to the shield at
 * reduced efficiency; each ends by re-matching the visual state and raising the change event.
 * GetRandomHitPosition picks aim points on a cone-shaped region around the base, which
 * OnDrawGizmosSelected draws in the editor.
 */
using UnityEngine;

public class Bunker : MonoBehaviour
{
    /// <summary>
    /// Both percentages are compared with a strict greater-than in GetStateAccordingToCurrentHp:
    /// above 50 is healthy, above 20 is damaged, and anything else is critical.
    /// </summary>
    public int healthyThresholdPercentage = 50;
    public int damagedThresholdPercentage = 20;
    [SerializeField] GameObject healthyBunker;
    [SerializeField] GameObject damagedBunker;
    [SerializeField] GameObject criticalBunker;
    /// <summary>
    /// Index of the active visual variant, matching GetStateObjectFromState: 0 healthy, 1 damaged,
    /// 2 critical. It starts at 0, so the healthy object is treated as active at spawn.
    /// </summary>
    private int currentState = 0;
    public Transform __temporaryStartPoint;

    /// <summary>
    /// The hit region is a truncated cone. Its bottom ring has radius _radiusHitPosition at this
    /// height above the transform, and its top ring has radius _topRadiusHitPosition,
    /// _heightHitPosition higher.
    /// </summary>
    [SerializeField] private float _baseHeightHitPosition;
    private float _radiusHitPosition = 13.5f;
    private float _topRadiusHitPosition = 12f;
    [SerializeField] private float _heightHitPosition = 10f;
    /// <summary>
    /// Fraction of surplus healing that Heal converts to shield; at 0.5, two points of overflow
    /// give one shield point.
    /// </summary>
    [SerializeField] private float _healEfficiencyOnShield = 1f/2f;
    [SerializeField] private AudioClip destructionClip1;
    [SerializeField] private AudioClip destructionClip2;

    /// <summary>
    /// Static, so Instance resolves through whichever bunker ran Awake last. It is set in Awake and
    /// released and cleared in OnDestroy.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    public event System.Action<Bunker> HitPointHasChanged;
    public event System.Action<Bunker> onHittableDiedEvent;
    /// <summary>
    /// Static counterpart, raised before the per-instance event, for listeners that hold no
    /// reference to this bunker.
    /// </summary>
    public static event System.Action<Bunker> onHittableDiedGlobalEvent;
    /// <summary>
    /// Returns null when no bunker has registered or after OnDestroy has cleared the accessor.
    /// </summary>
    public static Bunker Instance
    {
        get
        {
            return (_accessor == null) ? null : _accessor.InGameSceneInstance.BunkerInstance;
        }
    }

    void OnDestroy()
    {
        // Drops the scene event subscriptions unless OnStartExitScene already did so when the
        // scene began exiting.
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
        Crate.RewardHasBeenEarnedEvent -= HealBunker;
        // Releases the accessor taken in Awake and clears it, so Instance returns null afterwards.
        _accessor.DismissAccessor();
        _accessor = null;
    }

    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.BunkerInstance = this;

        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        // Subscribing to the exit event lets the pause and resume handlers be removed before
        // destruction; the flag records that these three subscriptions are live.
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        Crate.RewardHasBeenEarnedEvent += HealBunker;
        // Only the healthy variant starts visible, matching currentState 0. A null variant is
        // skipped here and reported only later by MatchStateWithCurrentHp.
        if (damagedBunker != null)
        {
            damagedBunker.SetActive(false);
        }

        if (criticalBunker != null)
        {
            criticalBunker.SetActive(false);
        }
        hitPointProperties.ResetHitPoint();

        // The shield starts from the value the shield manager returns for the mission. Without a
        // manager, such as when the scene is launched directly, it is reset like the hit points.
        if (ShieldManager.Instance != null)
        {
            shieldPointProperties.hitPoint = ShieldManager.Instance.MissionStarts();
        }
        else
        {
            ValbezoDebug.Log("[Bunker] No Shield Manager!!! This is normal if you started from a scene...");
            shieldPointProperties.ResetHitPoint();
        }

        // Syncs the visual variant with the loaded hit points, which may already be below the
        // healthy threshold.
        MatchStateWithCurrentHp();
    }

    // since bunker is a MonoBehaviour, Unity engine automatically call OnDestroy
    // and issue .DismissAccessor()
    // hence no longer needed to call it.
    private bool _registeredOnExitScene;
    /// <summary>
    /// Undoes the three scene event subscriptions made in Awake and clears the flag, so OnDestroy
    /// does not repeat them.
    /// </summary>
    private void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    /// <summary>
    /// Only hit points count here; a bunker with shield left but no hit points is dead.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            return hitPointProperties.hitPoint > 0;
        }
    }

    public HittableProperties hitPointProperties;
    public HittableProperties shieldPointProperties;

    /// <summary>
    /// Multiplier from the armor-versus-ammo table, indexed by this bunker's armor type and the
    /// hit's ammo type. A null argument logs an error and yields a neutral 1.
    /// </summary>
    float ArmorDamageTypeRatio(DamageProperties info)
    {
        if (info == null)
        {
            ValbezoDebug.LogError("Bunker : null DamageProperties!");
            return 1;
        }
        return StaticGameData.damageRatioPerArmorDamageType[(int)hitPointProperties.armorType, (int)info.ammoType];
    }

    /// <summary>
    /// Applies damage to the shield first and carries any remainder to hit points. The call is
    /// ignored once the bunker is dead, so the death event fires at most once per life.
    /// </summary>
    public void Hit(DamageProperties damages)
    {
        if (!IsAlive)
        {
            return;
        }
        // Scaled damage is truncated toward zero; for example, 15 damage at ratio 0.5 gives 7.
        int finalDamage = (int)(damages.Damage * ArmorDamageTypeRatio(damages));
        // The shield absorbs the hit alone only when strictly larger. With shield 10 and damage
        // 30, the else branch empties the shield and takes 20 from hit points; equal values also
        // go there, removing the shield and taking 0 hit points.
        if (shieldPointProperties.hitPoint > finalDamage)
        {
            shieldPointProperties.hitPoint -= finalDamage;
        }
        else
        {
            finalDamage -= shieldPointProperties.hitPoint;
            shieldPointProperties.hitPoint = 0;
            hitPointProperties.hitPoint -= finalDamage;
        }

        // The death events fire before the visual update and change notification, and hit points
        // may now be below zero.
        if (!IsAlive)
        {
            RaiseOnHittableDiedEvent();
        }

        MatchStateWithCurrentHp();
        RaiseHitPointHasChangedEvent();
    }
	/// <summary>
	/// Same as Hit, but bypasses the shield and takes all scaled damage from hit points.
	/// </summary>
	public void HitLife(DamageProperties damages)
	{
		if (!IsAlive)
		{
			return;
		}
		int finalDamage = (int)(damages.Damage * ArmorDamageTypeRatio(damages));

		hitPointProperties.hitPoint -= finalDamage;

		if (!IsAlive)
		{
			RaiseOnHittableDiedEvent();
		}

		MatchStateWithCurrentHp();
		RaiseHitPointHasChangedEvent();
	}
    /// <summary>
    /// Heals hit points up to the maximum and sends the overflow to the shield, scaled by
    /// _healEfficiencyOnShield. Dead bunkers are ignored, so Resurect is the only way back. With
    /// max 100, current 90, amount 30 and efficiency 0.5, hit points become 100 and the shield
    /// gains 10.
    /// </summary>
    public void Heal(int amount)
    {
        if(!IsAlive)
        {
            return;
        }

        int maxHealableHP = hitPointProperties.maxHitPoint - hitPointProperties.hitPoint;
        if (amount <= maxHealableHP)
        {
            hitPointProperties.hitPoint += amount;
        }
        else
        {
            amount -= maxHealableHP;
            hitPointProperties.hitPoint = hitPointProperties.maxHitPoint;
            // The shield has no upper cap here, and the scaled overflow is truncated.
            shieldPointProperties.hitPoint += (int)(amount * _healEfficiencyOnShield);
		}

        MatchStateWithCurrentHp();

        RaiseHitPointHasChangedEvent();
    }

    /// <summary>
    /// For example, max 200 and ratio 0.25 add 50 hit points.
    /// </summary>
    public void ResurectWithRatio(float maxHpRatio)
    {
        Resurect((int) (hitPointProperties.maxHitPoint * maxHpRatio));
    }

    /// <summary>
    /// Adds to the current hit points, which can be negative after an overkill hit, so the result
    /// is not always alive; -30 plus 50 leaves 20. Logs an error and does nothing when already
    /// alive.
    /// </summary>
    public void Resurect(int amount)
    {
        if (IsAlive)
        {
            ValbezoDebug.LogError("Attempt to resurect an alive Bunker.");
            return;
        }

        hitPointProperties.hitPoint += amount;

        MatchStateWithCurrentHp();

        RaiseHitPointHasChangedEvent();
    }

    /// <summary>
    /// Switches the active visual variant when the threshold bucket changes. A destruction sound
    /// plays only when entering damaged or critical; moving back up is silent. currentState is
    /// updated even when a variant object is missing, so each transition logs its error once.
    /// </summary>
    void MatchStateWithCurrentHp()
    {
        int newState = GetStateAccordingToCurrentHp();
        if(newState != currentState)
        {
            if(newState == 1)
            {
                AudioManager.Instance.PlaySoundAtPos(destructionClip1, transform.position);
            }
            if (newState == 2)
            {
                AudioManager.Instance.PlaySoundAtPos(destructionClip2, transform.position);
            }
            GameObject oldStateObject = GetStateObjectFromState(currentState);
            if(oldStateObject != null)
            {
                oldStateObject.SetActive(false);
            }
            else
            {
                ValbezoDebug.LogError("A state of the bunker is not defined!!!");
            }

            GameObject newStateObject = GetStateObjectFromState(newState);
            if (newStateObject != null)
            {
                newStateObject.SetActive(true);
            }
            else
            {
                ValbezoDebug.LogError("A state of the bunker is not defined!!!");
            }

            currentState = newState;
        }
    }

    /// <summary>
    /// Crate reward handler; only health rewards heal, and other reward types are ignored.
    /// </summary>
    void HealBunker(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if(eRewardType == CratePattern.ERewardType.REWARD_TYPE_HEALTH)
        {
            Heal(amount);
            MatchStateWithCurrentHp();
        }
    }

    void RaiseOnHittableDiedEvent()
    {
        if (Bunker.onHittableDiedGlobalEvent != null)
        {
            onHittableDiedGlobalEvent(this);
        }
        if (onHittableDiedEvent != null)
        {
            onHittableDiedEvent(this);
        }
    }

    /// <summary>
    /// Raised after every hit, heal and resurrection; it can also be called from outside.
    /// </summary>
    public void RaiseHitPointHasChangedEvent()
    {
		if (HitPointHasChanged != null)
		{
			HitPointHasChanged(this);
		}
    }

    /// <summary>
    /// Maps hit points to a variant index. The division is done in integers before the float
    /// assignment, so the percentage is truncated. 55 of 100 gives state 0; 50 gives 1 because the
    /// thresholds are strict; 20 or any negative value gives 2.
    /// </summary>
    int GetStateAccordingToCurrentHp()
    {
        float currentHpPourcentage = hitPointProperties.hitPoint * 100 / hitPointProperties.maxHitPoint;
        if (currentHpPourcentage > healthyThresholdPercentage)
        {
            return 0;
        }
        else if (currentHpPourcentage > damagedThresholdPercentage)
        {
            return 1;
        }
        return 2;
    }

    GameObject GetStateObjectFromState(int state)
    {
        switch(state)
        {
            case 0:
                return healthyBunker;
            case 1:
                return damagedBunker;
            case 2:
                return criticalBunker;
        }
        ValbezoDebug.LogError("Trying to access a non existing bunker state " + state);
        return null;
    }

    /// <summary>
    /// Position of the assigned start transform; RangeFeedback centres its range rings on it.
    /// </summary>
    public Vector3 GetStartPoint()
    {
        return __temporaryStartPoint.position;
    }

    /// <summary>
    /// Picks a random point on the cone-shaped hit region. It then slides that point horizontally
    /// along the ray from vFrom to where the ray meets a vertical cylinder of the sampled radius.
    /// </summary>
    public Vector3 GetRandomHitPosition(Vector3 vFrom)
    {
        //randome point on cylinder

        float angle = Random.Range(0,2 * Mathf.PI);

        Vector3 basePos = transform.position + _baseHeightHitPosition * Vector3.up;

        // One ratio drives both height and radius, so points follow the cone's slanted side: ratio
        // 0 is the bottom ring at radius 13.5 and ratio 1 the top ring at radius 12.
        float ratio = Random.Range(0f, 1f);

        float y = ratio * _heightHitPosition;
        float r = ratio * _topRadiusHitPosition + (1-ratio) * _radiusHitPosition;

        Vector3 HitPos = basePos + new Vector3(r * Mathf.Cos(angle), y, r * Mathf.Sin(angle));

        Vector3 D = HitPos - vFrom;
        Vector3 AO = vFrom - basePos;

        // Quadratic in u for the horizontal circle |AO + uD| = r on the XZ plane. At u = 1 the
        // point is the sampled position itself, so a real root exists whenever a is nonzero.
        float a = D.x * D.x + D.z * D.z;
        float b = 2* (D.x * AO.x + D.z * AO.z);
        float c = AO.x * AO.x + AO.z * AO.z - r * r;

        float delta = Mathf.Sqrt(b * b - 4 * a * c);
        // a is a sum of squares, so the negative root is always taken, giving the smaller u of the
        // two crossings along the ray.
        delta = a >= 0 ? - delta : delta;
        float u = (-b + delta)/(2*a);
        
        // Only x and z are replaced; y keeps the sampled height.
        HitPos.x = u * D.x + vFrom.x;
        HitPos.z = u * D.z + vFrom.z;
        return HitPos;
    }

    /// <summary>
    /// Draws the region GetRandomHitPosition samples: the bottom and top rings plus four profile
    /// lines along the ±x and ±z axes.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        Vector3 basePos = transform.position + new Vector3(0, _baseHeightHitPosition, 0);

        DrawCircle(basePos, _radiusHitPosition);
        DrawCircle(basePos + new Vector3(0, _heightHitPosition, 0), _topRadiusHitPosition);


        Vector3 from = basePos + new Vector3(_radiusHitPosition, 0, 0);
        Vector3 to = basePos + new Vector3(_topRadiusHitPosition, _heightHitPosition, 0);
        Gizmos.DrawLine(from, to);

        from = basePos + new Vector3(-_radiusHitPosition, 0, 0);
        to = basePos + new Vector3(-_topRadiusHitPosition, _heightHitPosition, 0);
        Gizmos.DrawLine(from, to);

        from = basePos + new Vector3(0, 0, _radiusHitPosition);
        to = basePos + new Vector3(0, _heightHitPosition, _topRadiusHitPosition);
        Gizmos.DrawLine(from, to);

        from = basePos + new Vector3(0, 0, -_radiusHitPosition);
        to = basePos + new Vector3(0, _heightHitPosition, -_topRadiusHitPosition);
        Gizmos.DrawLine(from, to);
    }

    /// <summary>
    /// Approximates a horizontal circle with 32 chords, closing back to the starting point after
    /// the loop.
    /// </summary>
    private void DrawCircle(Vector3 center, float radius)
    {
        Vector3 from = center + new Vector3(radius, 0, 0);
        float nbpoints = 32;
        float deltaTheta = 2 * Mathf.PI / nbpoints;
        for (float theta = deltaTheta; theta < 2 * Mathf.PI; theta += deltaTheta)
        {
            Vector3 to = center + new Vector3(radius * Mathf.Cos(theta), 0, radius * Mathf.Sin(theta));
            Gizmos.DrawLine(from, to);
            from = to;
        }
        Gizmos.DrawLine(from, center + new Vector3(radius, 0, 0));
    }

    public void PlayFireFX()
    {
    }

    /// <summary>
    /// Freezes active child particle systems by zeroing their playback speed; inactive children are
    /// not included. OnResume restores a speed of 1.
    /// </summary>
    public void OnPause()
    {
        foreach (ParticleSystem ps in gameObject.GetComponentsInChildren(typeof(ParticleSystem), false))
        {
            ps.playbackSpeed = 0f;
        }
    }

    public void OnResume()
    {
        foreach (ParticleSystem ps in gameObject.GetComponentsInChildren(typeof(ParticleSystem), false))
        {
            ps.playbackSpeed = 1f;
        }
    }
}
