/*
 * Lets the player drag a line on the ground, then flies a helicopter along it that drops a row of
 * mines. Each mine explodes after a wind-up delay and damages whatever its detection sphere
 * catches. Input arrives through the double-slide events hooked in EnableInput: Begin and Move aim
 * with a trail, End checks the length and sizes the run, and Update drives the helicopter through
 * the EPowerState phases. Each time _launchBulletTimer ends it calls LaunchBullet, which spends
 * ammo and hands pooled mines to Shoot. Their landing callbacks chain into TriggerMine, Explosion,
 * ExplosionFx and ExplosionDetectionDone. The input handlers rely on the trail, helicopter and
 * pools that Start creates.
 */
using UnityEngine;
using System;
using Valbezo;

public class WeaponMinesDroper : AbstractWeapon
{
    [SerializeField]
    protected TimeMagazineController _magazine = new TimeMagazineController();
    [SerializeField]
    protected DamageProperties _explosionDamage = new DamageProperties();
    [SerializeField]
    private float _explosionRadius = 10f;
    [SerializeField]
    private float _minimumSlideDistance = 10f;
    [SerializeField]
    private float _bulletDropAltitude = 20f;
    [SerializeField]
    private float _helicoArrivalTime = 2.0f;
    [SerializeField]
    private float _helicoDescendDeceleration = 10.0f;
    [SerializeField]
    private float _altitudeAboveBigBuilding = 45.0f;
    [SerializeField]
    private float _planeWidth = 10.0f;
    [SerializeField]
    private float _helicoBalancingFrequency = 2.0f;
    [SerializeField]
    private float _helicoBalancingMaxAngle = 20.0f;
    /// <summary>
    /// Counts BulletSpacing writes; only the first one rescales the magazine size.
    /// </summary>
    private int _bulletSpacingModificationCount = 0;
    [SerializeField]
    private float _bulletSpacing = 12f;
    /// <summary>
    /// Scale applied by the BulletSpacing setter to both spacing and time between drops, so the
    /// helicopter's ground speed stays about the same.
    /// </summary>
    private float _bulletSpacingRatio = 1f;
    [SerializeField]
    private float _mineRotationSpeed = -400.0f;
    [SerializeField]
    private float _timeBetweenTwoBullets = 0.4f;
    [SerializeField]
    protected float _bulletRandomLateralSpacing = 3f;
    [SerializeField]
    private float _bulletSpeed = 50f;
    [SerializeField]
    private GameObject _planePrefab;
    [SerializeField]
    private Pool _explosionDecalPool;
    [SerializeField]
    private Color _aimingTrailFeedbackColor = new Color(1, 1, 0, 0);
    [SerializeField]
    private Color _aimingTooShortTrailFeedbackColor = new Color(1, 1, 1, 0);
    [SerializeField]
    private Color _launchedTrailFeedbackColor = new Color(1, 0, 0, 0);
    [SerializeField]
    private Pool _minesPool = new Pool();
    [SerializeField]
    private Pool _explosionPool = new Pool();
    [SerializeField]
    private Pool _explosionDetectionPool = new Pool();

    /// <summary>
    /// Index of the last drop in a run; LaunchBullet drops at indices 0 through this value, so a
    /// run drops one more mine than this count.
    /// </summary>
    private int _bulletsNumber = 20;
    /// <summary>
    /// _initPos and _endPos are the ground ends of the slide; _powerDirection is their horizontal
    /// unit direction and _powerTangeant its horizontal perpendicular, both set in DoubleSlideEnd.
    /// </summary>
    private Vector3 _initPos, _endPos, _powerDirection, _powerTangeant;
    /// <summary>
    /// Where the helicopter was when the last drop happened; the exit path is measured from here.
    /// </summary>
    private Vector3 _helicoDeparturePos;
    private EPowerState _currentState;
    /// <summary>
    /// Drop index for the current run, reset in DoubleSlideEnd.
    /// </summary>
    private int _progress;
    private GameplayLoopTimer _launchBulletTimer = new GameplayLoopTimer();
    /// <summary>
    /// _planeSpeed is ground speed in units per second; _planeProgress is seconds into the current
    /// phase, reset between phases; _planeTotalProgress is seconds since the run began and drives
    /// the sway.
    /// </summary>
    private float _planeSpeed;
    private float _planeProgress;
    private float _planeTotalProgress;

    public override AbstractMagazine Magazine { get { return _magazine; } }
    private GameObject _plane;
    private Animation _helicoAnimation;
    /// <summary>
    /// Set once the exit effect has been stopped, so the stop happens once per run.
    /// </summary>
    private bool _planeFxStopped;
	public event Action doubleSlideShoot;
	public event Action doubleSlideHasPassed;
    /// <summary>
    /// Stores the radius and pushes it to every pooled detection collider.
    /// </summary>
    protected float ExplosionRadius
    {
        set
        {
            _explosionRadius = value;
            ChangeExplosionRadius();
        }
    }
    /// <summary>
    /// Reading gives the base spacing times the ratio. Writing stores value / _bulletSpacing as the
    /// ratio; on the first write the magazine size is divided by it, e.g. base 12 set to 6 gives
    /// ratio 0.5 and 20 shells become 40. Later writes log an error but still change the ratio. The
    /// timer duration is refreshed and the magazine reloaded so the new values apply at once.
    /// </summary>
    protected float BulletSpacing
    {
        get
        {
            return _bulletSpacing * _bulletSpacingRatio;
        }
        set
        {
            _bulletSpacingRatio = value / _bulletSpacing;
            if (_bulletSpacingModificationCount == 0)
            {
                _magazine.magazineProperties.maxShells = Mathf.RoundToInt(_magazine.magazineProperties.maxShells / _bulletSpacingRatio);
            }
            else
            {
                ValbezoDebug.LogError("You can't modify the bullet spacing twice!");
            }
            _launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;
            _magazine.Reload();
            _bulletSpacingModificationCount++;
        }
    }
    /// <summary>
    /// Scaled with spacing: with ratio 0.5, 0.4 s becomes 0.2 s.
    /// </summary>
    private float TimeBetweenTwoBullets
    {
        get
        {
            return _timeBetweenTwoBullets * _bulletSpacingRatio;
        }
    }
    private float _bulletDropAltitudeInit;
    private bool _inputsEnabled;
    
    [SerializeField]
    private TrailFeedback _trailProjectorPrefab;

    [SerializeField]
    private TrailFeedback _trailDecalPrefab;

    private TrailFeedback _trailFeedback;

    /// <summary>
    /// NONE accepts a new slide, AIMING follows the cursor, HELICO_MOVE_IN descends to the slide
    /// start, FIRING flies level while drops happen, HELICO_MOVE_OUT climbs away and then returns
    /// to NONE.
    /// </summary>
    private enum EPowerState
    {
        E_POWER_STATE_NONE,
        E_POWER_STATE_AIMING,
        E_POWER_STATE_FIRING,
        E_POWER_STATE_HELICO_MOVE_IN,
        E_POWER_STATE_HELICO_MOVE_OUT
    }


    /// <summary>
    /// Setup for each new mine instance: gives its projectile the configured speed and parks it far
    /// above the map before deactivating it.
    /// </summary>
    void InitBombPool(GameObject go)
    {
        PowerProjectileDirectionnalWithRotation bombProjectile = go.GetComponent<PowerProjectileDirectionnalWithRotation>();
        bombProjectile.Speed = _bulletSpeed;
        go.transform.position = Vector3.up * 10000f;
        Pool.DeactivateBasicFunction(go);
    }
    /// <summary>
    /// Setup for each new detection instance: activates it and sizes its sphere collider to the
    /// current radius.
    /// </summary>
    void InitExplosionDetectionPool(GameObject go)
    {
        Pool.ActivateBasicFunction(go);
        InitExplosionDetection(go);
    }
    void InitExplosionDetection(GameObject go)
    {
        go.GetComponent<SphereCollider>().radius = _explosionRadius;
    }

    private bool _registeredOnExitSceneExtra;
    /// <summary>
    /// Removes the scene-exit subscription if the scene exit has not already run, so the static
    /// event keeps no handler of a destroyed object.
    /// </summary>
    protected override void ExtraOnDestroy()
    {
        if (_registeredOnExitSceneExtra)
            OnStartExitScene();
    }
    // Use this for initialization
    void Start()
    {
        // Hooking LaunchBullet here makes every end of the drop timer produce a drop;
        // OnStartExitScene unhooks it.
        _launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;
        _launchBulletTimer.timerEndedEvent += LaunchBullet;
        _magazine.Start();
        _bulletDropAltitudeInit = _bulletDropAltitude;
        // UltraHighConfig and above use the projector trail, lower settings the decal trail.
        if ((int)Valbezo.QualityConfigSystem.Instance.CurrentConfig >= (int)Valbezo.QualityConfig.UltraHighConfig)
        {
            _trailFeedback = Instantiate(_trailProjectorPrefab) as TrailFeedback;
        }
        else
        {
            _trailFeedback = Instantiate(_trailDecalPrefab) as TrailFeedback;
        }
        // Parented to this object and hidden; DoubleSlideBegin shows it.
        _trailFeedback.transform.parent = this.transform;
        _trailFeedback.gameObject.SetActive(false);

        // The mines pool gets InitBombPool in the slot where the other pools pass a deactivate
        // function, so new mines get their speed and parked position.
        _minesPool.Start(gameObject, InitBombPool, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _explosionPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _explosionDetectionPool.Start(gameObject, InitExplosionDetectionPool, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _explosionDecalPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

        // One helicopter instance is reused for every run and stays hidden until DoubleSlideEnd.
        _plane = Instantiate(_planePrefab) as GameObject;
        _helicoAnimation = _plane.GetComponentInChildren<Animation>();
        _plane.SetActive(false);

        ExtraStart();
        // Paired with _registeredOnExitSceneExtra so that whichever of scene exit or destroy comes
        // first unsubscribes.
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitSceneExtra = true;
        return;
    }

    [SerializeField]
    private float _upgradedBulletSpacing = 1f;
    [SerializeField]
    private DamageProperties _upgradedExplosionDamage = new DamageProperties();
    [SerializeField]
    private float _upgradedMagazineReloadTime = 1f;
    [SerializeField]
    private Pool _upgradedDamageExplosionFxPool = new Pool();
    [SerializeField]
    private float _mineDurationBase = 10f;
    [SerializeField]
    private float _mineDurationUpgrated = 30f;

    void Update()
    {
        // While paused nothing advances, so timers, magazine and flight all freeze.
        if (InGameScene.Paused)
            return;
        ExtraUpdate();
        _magazine.Update();
        _launchBulletTimer.Update();

        switch (_currentState)
        {
            case EPowerState.E_POWER_STATE_AIMING:
                break;
            case EPowerState.E_POWER_STATE_HELICO_MOVE_IN:
                _planeProgress += Time.deltaTime;
                _planeTotalProgress += Time.deltaTime;
                // Starts at -(arrival time + one drop interval) and reaches 0 over the approach;
                // e.g. 2 + 0.4 gives -2.4, so at speed 25 the helicopter appears 60 units before
                // the slide start.
                float longitudinalProgress = _planeProgress - _helicoArrivalTime - TimeBetweenTwoBullets;
                Vector3 planePosition = _initPos + longitudinalProgress * _planeSpeed * _powerDirection;
                // Height is a parabola in the progress and equals the flight altitude exactly at
                // progress 0, so the descent eases into level flight.
                planePosition.y = _helicoDescendDeceleration * longitudinalProgress * longitudinalProgress + _bulletDropAltitude;
                // Facing comes from the step between last frame's position and this one, so it
                // must be computed before the position is overwritten.
                Vector3 planeDescendForward = Vector3.Normalize(planePosition - _plane.transform.position);
                _plane.transform.rotation = ComputeHelicoRotation(planeDescendForward);
                _plane.transform.position = planePosition;
                if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                {
                    _helicoAnimation.Play();
                }

                // At the slide start the phase clock resets, the drop timer starts with a preset
                // time, and level flight begins.
                if (longitudinalProgress >= 0f)
                {
                    _planeProgress = 0f;
                    _launchBulletTimer.StartTimer();
                    _launchBulletTimer.timerTime = TimeBetweenTwoBullets - 0.1f;
                    _currentState = EPowerState.E_POWER_STATE_FIRING;
                }
                break;
            case EPowerState.E_POWER_STATE_FIRING:
                _planeTotalProgress += Time.deltaTime;
                Vector3 cruisingForward = _powerDirection;
                _plane.transform.rotation = ComputeHelicoRotation(cruisingForward);
                // Constant-speed level flight; it continues until LaunchBullet switches to the
                // exit after the last drop.
                _plane.transform.position += Time.deltaTime * _planeSpeed * _powerDirection;
                if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                {
                    _helicoAnimation.Play();
                }
                break;
            case EPowerState.E_POWER_STATE_HELICO_MOVE_OUT:
                _planeTotalProgress += Time.deltaTime;
                _planeProgress += Time.deltaTime;
                float longitudinalProgressOut = _planeProgress;
                // The exit mirrors the approach: the same parabola now climbs from flight altitude
                // as time grows.
                Vector3 planePositionOut = _helicoDeparturePos + longitudinalProgressOut * _planeSpeed * _powerDirection;
                planePositionOut.y = _helicoDescendDeceleration * longitudinalProgressOut * longitudinalProgressOut + _bulletDropAltitude;
                Vector3 planeForward = Vector3.Normalize(planePositionOut - _plane.transform.position);
                _plane.transform.rotation = ComputeHelicoRotation(planeForward);
                _plane.transform.position = planePositionOut;
                if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                {
                    _helicoAnimation.Play();
                }
                // The effect is stopped 1.1 s before the exit ends; if playing, it deactivates the
                // helicopter when it finishes, otherwise the helicopter is hidden right away.
                if (!_planeFxStopped && longitudinalProgressOut >= _helicoArrivalTime - 1.1f)
                {
                    _planeFxStopped = true;
                    SimpleFx simpleFx = _plane.GetComponent<SimpleFx>();
                    if (simpleFx.Playing)
                    {
                        simpleFx.StopFx((fx) => { fx.SetActive(false); });
                    }
                    else
                    {
                        _plane.SetActive(false);
                    }
                }
                // Run complete: the next slide can begin, and the base altitude is restored
                // because ComputeDropAltitude adds to it.
                if (longitudinalProgressOut >= _helicoArrivalTime)
                {
                    _planeProgress = 0f;
                    _currentState = EPowerState.E_POWER_STATE_NONE;
                    _bulletDropAltitude = _bulletDropAltitudeInit;
					if(doubleSlideHasPassed != null)
						doubleSlideHasPassed();
                }
                break;
        }
    }
    protected virtual void ExtraUpdate()
    {

    }
    private void OnStartExitScene()
    {
        // Releases input, the drop-timer hook, the magazine and this subscription; the flag keeps
        // ExtraOnDestroy from doing it again.
        EnableInput(false);
        _launchBulletTimer.timerEndedEvent -= LaunchBullet;
        _magazine.Destroy();
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitSceneExtra = false;
    }
    protected virtual void ExtraExplosionHasEnded(Vector3 position)
    {

    }
    /// <summary>
    /// Linear interpolation: coeff 0 gives vStart, 1 gives vEnd, 0.5 the midpoint; values are not
    /// clamped.
    /// </summary>
    private Vector3 ComputeSharePoint(Vector3 vStart, Vector3 vEnd, float coeff)
    {
        return vStart + coeff * (vEnd - vStart);
    }
    /// <summary>
    /// Sway: roll is maxAngle × cos(frequency × total run time), tilting the up vector toward the
    /// tangent; with 20° and 2, roll is 20° at start, 0 near 0.79 s and -20° near 1.57 s.
    /// </summary>
    private Quaternion ComputeHelicoRotation(Vector3 forward)
    {
        float angle = Mathf.Deg2Rad * _helicoBalancingMaxAngle * Mathf.Cos(_helicoBalancingFrequency * _planeTotalProgress);
        Vector3 up = Mathf.Cos(angle) * Vector3.up + Mathf.Sin(angle) * _powerTangeant;
        return Quaternion.LookRotation(forward, up);
    }
    /// <summary>
    /// The _inputsEnabled flag keeps repeated enables from subscribing twice and repeated disables
    /// from unsubscribing; disabling is skipped when the input controller is gone.
    /// </summary>
    public override void EnableInput(bool enable)
    {
        InGameInputController inputController = InGameInputController.Instance;
        if (enable && !_inputsEnabled)
        {
            inputController.weaponDoubleSlideEvents.begin += DoubleSlideBegin;
            inputController.weaponDoubleSlideEvents.move += DoubleSlideMove;
            inputController.weaponDoubleSlideEvents.end += DoubleSlideEnd;
            inputController.weaponDoubleSlideEvents.cancel += DoubleSlideCancel;
            _inputsEnabled = true;
        }
        else if (!enable && _inputsEnabled && inputController != null)
        {
            inputController.weaponDoubleSlideEvents.begin -= DoubleSlideBegin;
            inputController.weaponDoubleSlideEvents.move -= DoubleSlideMove;
            inputController.weaponDoubleSlideEvents.end -= DoubleSlideEnd;
            inputController.weaponDoubleSlideEvents.cancel -= DoubleSlideCancel;
            _inputsEnabled = false;
        }
    }
    /// <summary>
    /// Acts only while aiming; once the helicopter is committed a cancel gesture is ignored.
    /// </summary>
    private void DoubleSlideCancel()
    {
        if (_currentState == EPowerState.E_POWER_STATE_AIMING)
        {
            _currentState = EPowerState.E_POWER_STATE_NONE;
            _endPos = Vector3.zero;
            _initPos = Vector3.zero;
            _launchBulletTimer.Stop();
            _plane.SetActive(false);
            _trailFeedback.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Returns whether the gesture was accepted: it is refused while a run is in progress, and when
    /// the magazine cannot shoot a no-ammo effect is shown at the cursor instead.
    /// </summary>
    private bool DoubleSlideBegin()
    {
        if (_currentState != EPowerState.E_POWER_STATE_NONE)
        {
            return false;
        }
        else
        {
            if (!_magazine.CanShoot())
            {
                // no ammo
                GameObject noAmmo = NoShootFeedback.Instance.GetNoAmmoInstance();
                if (noAmmo != null)
                {
                    noAmmo.transform.position = InGameCursor.Instance.PositionOnClosestGround;
                    // The no-ammo effect returns itself to its pool when it finishes.
                    noAmmo.GetComponent<SimpleFx>().StartFx((fx) => { fx.GetComponent<AutoDisposablePooledObject>().AutoDispose(); });
                }
                return false;
            }

            _initPos = InGameCursor.Instance.PositionOnClosestGroundOnBeganGesture;
            _currentState = EPowerState.E_POWER_STATE_AIMING;
            _trailFeedback.gameObject.SetActive(true);
            // Called once here so the trail is drawn immediately.
            DoubleSlideMove();
            return true;
        }
    }
    private void DoubleSlideMove()
    {
        Vector3 endPosition = InGameCursor.Instance.PositionOnClosestGround;
        // Trail length cap of (maxShells − 1) spacings, at least one; e.g. 20 shells and spacing
        // 12 give 228 units.
        int bulletMaxNumberBeforeGroundTransition = _magazine.magazineProperties.maxShells - 1 <= 0 ? 1 : _magazine.magazineProperties.maxShells - 1;
        float targetDistance = bulletMaxNumberBeforeGroundTransition * BulletSpacing;
        // The trail returns the clamped end point in xyz and the path length in w.
        Vector4 endPositionDistance = _trailFeedback.Move(_initPos, endPosition, targetDistance);

        _endPos = endPositionDistance.XYZ();
        float trailPathSize = endPositionDistance.w;
        if (trailPathSize < _minimumSlideDistance)
        {
            _trailFeedback.SetColor(_aimingTooShortTrailFeedbackColor);
        }
        else
        {
            _trailFeedback.SetColor(_aimingTrailFeedbackColor);
        }

    }
    private void DoubleSlideEnd()
    {
        if (_currentState != EPowerState.E_POWER_STATE_AIMING)
            return;

        // Straight distance between the ends, checked again against the minimum on release.
        float initEndDist = (_endPos - _initPos).magnitude;
        if (initEndDist < _minimumSlideDistance)
        {
            _launchBulletTimer.Stop();
            DoubleSlideCancel();
            return;
        }
		if(doubleSlideShoot != null)
			doubleSlideShoot();
        _progress = 0;
        // Flattened so height differences between the ends do not tilt the flight or the drop
        // line.
        _powerDirection = _endPos - _initPos;
        _powerDirection.y = 0.0f;
        _powerDirection = _powerDirection.normalized;

        // Crossing direction with up gives a horizontal sideways axis, used for jitter, sway, mine
        // spin and the building rays.
        _powerTangeant = Vector3.Cross(_powerDirection, Vector3.up);
        // One drop index per spacing, at least 1; e.g. 60 units with spacing 12 gives 5, so six
        // mines.
        _bulletsNumber = Mathf.FloorToInt(initEndDist / BulletSpacing);
        _bulletsNumber += _bulletsNumber > 0 ? 0 : 1;

        _planeProgress = 0f;
        _planeTotalProgress = 0f;
        _plane.SetActive(true);
        // Fits bulletsNumber + 1 intervals over the line: 60 / (0.4 × 6) = 25 units per second.
        _planeSpeed = initEndDist / (TimeBetweenTwoBullets * (_bulletsNumber + 1));
        _currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_IN;
        _planeFxStopped = false;
        _plane.GetComponent<SimpleFx>().StartFx();
        // Must follow the speed assignment, because ComputeDropAltitude uses _planeSpeed to place
        // the corridor ends.
        _bulletDropAltitude = ComputeDropAltitude();
        _trailFeedback.SetColor(_launchedTrailFeedbackColor);
    }
    /// <summary>
    /// Flight altitude is the configured height above the higher slide end, e.g. 20 above ground at
    /// 5 gives 25. Three rays, along the centre and each side edge, cover the span from where the
    /// approach starts to where the exit effect stops; any hit on the Building layer switches to
    /// _altitudeAboveBigBuilding.
    /// </summary>
    private float ComputeDropAltitude()
    {
        float computedDropAltitude = _bulletDropAltitude + Mathf.Max(_initPos.y, _endPos.y);

        Vector3 planeInitPos = _initPos;
        Vector3 planeEndPos = _endPos;
        planeInitPos.y = computedDropAltitude;
        planeEndPos.y = computedDropAltitude;

        // Same progress value the approach starts from in Update.
        float longitudinalProgressArrivalOut = -_helicoArrivalTime - TimeBetweenTwoBullets;
        Vector3 planeArrivalPosition = planeInitPos + _planeSpeed * longitudinalProgressArrivalOut * _powerDirection;

        // Same moment at which the exit stops the helicopter effect.
        float longitudinalProgressDepartureOut = _helicoArrivalTime - 1.1f;
        Vector3 planeDeparturePosition = planeEndPos + _planeSpeed * longitudinalProgressDepartureOut * _powerDirection;
        float dropDistance = (planeDeparturePosition - planeArrivalPosition).magnitude;
        Vector3 leftPlanePositionArrival = planeArrivalPosition - _planeWidth / 2f * _powerTangeant;
        Vector3 rightPlanePositionArrival = planeArrivalPosition + _planeWidth / 2f * _powerTangeant;

        int buildingLayer = 1 << LayerMask.NameToLayer("Building");
        Ray rayLeft = new Ray(leftPlanePositionArrival, _powerDirection);
        Ray rayCenter = new Ray(planeArrivalPosition, _powerDirection);
        Ray rayRight = new Ray(rightPlanePositionArrival, _powerDirection);
        bool collide = Physics.Raycast(rayLeft, dropDistance, buildingLayer) || Physics.Raycast(rayCenter, dropDistance, buildingLayer) || Physics.Raycast(rayRight, dropDistance, buildingLayer);
        // Editor rays kept for 10 s, coloured red, green and blue for left, centre and right.
        Debug.DrawRay(leftPlanePositionArrival, _powerDirection * dropDistance, Color.red, 10f);
        Debug.DrawRay(planeArrivalPosition, _powerDirection * dropDistance, Color.green, 10f);
        Debug.DrawRay(rightPlanePositionArrival, _powerDirection * dropDistance, Color.blue, 10f);

        ValbezoDebug.Log("Collide With Building: " + collide);
        return collide ? _altitudeAboveBigBuilding : computedDropAltitude;
    }

    /// <summary>
    /// Runs at each end of the drop timer. Drops at indices 0 to _bulletsNumber spread evenly from
    /// start to end; the call after the last stops the timer, starts the exit from the current
    /// position, hides the trail and reloads the magazine.
    /// </summary>
    private void LaunchBullet()
    {
        if (_progress > _bulletsNumber)
        {
            _launchBulletTimer.Stop();
            _helicoDeparturePos = _plane.transform.position;
            _currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_OUT;
            _trailFeedback.gameObject.SetActive(false);
            _magazine.Reload();
            return;
        }
        // E.g. with 5: coefficients 0, 0.2, 0.4, 0.6, 0.8 and 1.
        float coeff = (float)_progress / (float)_bulletsNumber;
        Vector3 aimPosition = ComputeSharePoint(_initPos, _endPos, coeff);
        float randomLateralx = UnityEngine.Random.Range(-_bulletRandomLateralSpacing, _bulletRandomLateralSpacing);
        Vector3 randomizedAimPosition = aimPosition + _powerTangeant * randomLateralx;
        // Target height is the terrain under the jittered point, so each mine aims at the ground.
        float height = TerrainManager.Instance.SampleHeight(randomizedAimPosition);
        randomizedAimPosition.y = height;

        // Without ammo a drop is skipped, but the index still advances so the spacing stays even.
        if (_magazine.UseABullet())
        {
            Shoot(_plane.transform.position, randomizedAimPosition, null);
        }
        _progress++;
    }
    /// <summary>
    /// Launches a pooled mine from the helicopter toward the target, or nothing if the pool returns
    /// none; when the projectile's effect ends the mine is armed at the target.
    /// </summary>
    private void Shoot(Vector3 start, Vector3 aimPosition, Hittable target)
    {
        GameObject bombGameObject = _minesPool.GetInstance();
        if (bombGameObject != null)
        {
            PowerProjectileDirectionnalWithRotation bombProjectile = bombGameObject.GetComponent<PowerProjectileDirectionnalWithRotation>();
            bombProjectile.SetSource(start);
            bombProjectile.SetTarget(aimPosition);
            bombProjectile.SetRotationParam(_powerTangeant, _mineRotationSpeed);
            bombProjectile.SetDirection(_powerDirection);
            bombProjectile.StartFx((GameObject sender) =>
            {
                TriggerMine(bombGameObject, aimPosition);
            }
            );
        }
    }

    /// <summary>
    /// Only objects with a Mine component are armed: they play the landing animation and explode at
    /// the landing point after _mineDurationBase, read now so an upgrade affects later mines.
    /// </summary>
    private void TriggerMine(GameObject mineObject, Vector3 position)
    {
        Mine mine = mineObject.GetComponent<Mine>();
        if (mine != null)
        {
            mine.PlayLandAnim();
            mine.WindUpMine(_mineDurationBase, () =>
            {
                Explosion(mineObject, position);
            });
        }
    }

    /// <summary>
    /// Returns the mine to its pool, plays the effects, and places a pooled detection sphere whose
    /// trigger callback applies damage.
    /// </summary>
    private void Explosion(GameObject mine, Vector3 position)
    {
        _minesPool.DisposeInstance(mine);
        ExplosionFx(position);

        GameObject gameObject = _explosionDetectionPool.GetInstance();
        if (gameObject != null)
        {
            gameObject.transform.position = position;
            gameObject.GetComponent<TriggersAreaDetection>().StartTrigger(ExplosionDetectionDone);
        }
    }

    /// <summary>
    /// The decal gets a random yaw. ExtraExplosionHasEnded fires when the explosion effect ends, or
    /// at once if the pool had no instance, so subclasses get it either way; ExtraExplosionFx runs
    /// only when an effect was placed.
    /// </summary>
    private void ExplosionFx(Vector3 position)
    {
        GameObject gameObject = _explosionPool.GetInstance();
        GameObject explosionDecal = _explosionDecalPool.GetInstance();

        if (explosionDecal != null)
        {
            explosionDecal.transform.position = position;
            explosionDecal.transform.Rotate(Vector3.up, UnityEngine.Random.Range(-180f, 180f));
            Pool p = _explosionDecalPool;
            explosionDecal.GetComponent<SimpleFx>().StartFx((explosionGameObj) => { p.DisposeInstance(explosionGameObj); });
        }

        if (gameObject != null)
        {
            gameObject.transform.position = position;
            // Pool captured in a local, so the instance goes back to this pool even if
            // ChangeExplosionPool replaces the field meanwhile.
            Pool p = _explosionPool;
            gameObject.GetComponent<SimpleFx>().StartFx((sender) => { p.DisposeInstance(sender); ExtraExplosionHasEnded(sender.transform.position); });
            ExtraExplosionFx(position);
        }
        else
        {
            ExtraExplosionHasEnded(position);
        }
    }
    protected virtual void ExtraExplosionFx(Vector3 position)
    {

    }
    /// <summary>
    /// Uses the current _explosionDamage, so the damage upgrade also applies to mines already laid.
    /// </summary>
    private void ExplosionDetectionDone(TriggersAreaDetection sender)
    {
        // Hit those whom are in the explosive area. 
        Hittable[] hittables = sender.Detect();
        foreach (Hittable h in hittables)
        {
            h.Hit(_explosionDamage);
        }

        // Cleanning & Pooling
        sender.StopTrigger();
        _explosionDetectionPool.DisposeInstance(sender.gameObject);
    }

    private void ChangeExplosionRadius()
    {
        // Resizes every instance in the pool.
        _explosionDetectionPool.ApplyOnAll((go) => { InitExplosionDetection(go); });
    }

    /// <summary>
    /// Later explosions draw effects from the new pool; instances already playing return to the old
    /// one through their captured pool.
    /// </summary>
    protected void ChangeExplosionPool(Pool newPool)
    {
        _explosionPool = newPool;
    }



    /// <summary>
    /// Starts the upgraded explosion effect pool up front so it is ready when the damage upgrade
    /// swaps it in.
    /// </summary>
    protected void ExtraStart()
    {
        _upgradedDamageExplosionFxPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }
#region AbstractWeapon Implementation
    public override AbstractWeapon.EWeapon Type
    {
        get
        {
            return AbstractWeapon.EWeapon.E_MINESDROPER;
        }
    }
    /// <summary>
    /// E_DURATION_IMPROVED affects mines armed afterwards; E_SHOT_DENSITY_IMPROVED goes through
    /// BulletSpacing, which rescales the magazine only on its first use; other types log an error.
    /// </summary>
    public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
    {
           if (eUpgrade == AbstractWeapon.EUpgradeType.E_RELOAD_TIME_REDUCED)
            {
                _magazine.ReloadTime = _upgradedMagazineReloadTime;
            }
            else if (eUpgrade == AbstractWeapon.EUpgradeType.E_DURATION_IMPROVED)
            {
                _mineDurationBase = _mineDurationUpgrated;
            }
            else if (eUpgrade == AbstractWeapon.EUpgradeType.E_DAMAGE_IMPROVED)
            {
                _explosionDamage = _upgradedExplosionDamage;
                ChangeExplosionPool(_upgradedDamageExplosionFxPool);
            }
            else if (eUpgrade == AbstractWeapon.EUpgradeType.E_SHOT_DENSITY_IMPROVED)
            {
                BulletSpacing = _upgradedBulletSpacing;
            }
            else
            {
                ValbezoDebug.LogError("This weapon does not support " + eUpgrade);
            }
            return;
    }
#endregion
}
