/*
 * A ground-strike weapon: the player drags a double-slide gesture to mark a line on the ground,
 * and a helicopter-style plane then flies in along it, drops one bomb per timer tick at evenly
 * spaced points, and flies off. Input callbacks move a state value from aiming to approach. Update
 * then drives the plane through the approach, firing and departure curves. The bullet timer's
 * LaunchBullet advances along the line until the pass ends. Each bomb comes from a pool, and its
 * impact triggers both an explosion effect and a pooled trigger area that damages whatever it
 * detects.
 */
using UnityEngine;
using System;
using System.Linq;
using Valbezo;


public class WeaponMine : AbstractWeapon
{
    /// <summary>
    /// Counts writes to BulletSpacing; only the first one rescales the magazine's shell count.
    /// </summary>
    private int _bulletSpacingModificationCount;
    [SerializeField]
    private GameObject _planePrefab;
    private GameObject _plane;
    /// <summary>
    /// Ground ends of the aimed segment; _endPos is the end returned by the trail feedback, which
    /// may be shorter than the raw cursor position.
    /// </summary>
    private Vector3 _initPos;
    private Vector3 _endPos;
    private Vector3 _powerDirection;
    private Vector3 _powerTangeant;
    private Vector3 _helicoDeparturePos;
    private EPowerState _currentState;
    private int _progress;
    private float _planeSpeed;
    /// <summary>
    /// _planeProgress is reset at each phase change and drives the approach and departure curves;
    /// _planeTotalProgress runs over the whole pass and only feeds the balancing sway.
    /// </summary>
    private float _planeProgress;
    private float _planeTotalProgress;
    private Animation _helicoAnimation;
    private bool _planeFxStopped;
    private bool _registeredOnExitSceneExtra;
    enum EPowerState
    {
        E_POWER_STATE_NONE,
        E_POWER_STATE_AIMING,
        E_POWER_STATE_FIRING,
        E_POWER_STATE_HELICO_MOVE_IN,
        E_POWER_STATE_HELICO_MOVE_OUT,
    }
    [SerializeField]
    protected TimeMagazineController _magazine = new TimeMagazineController();
    [SerializeField]
    protected DamageProperties _explosionDamage = new DamageProperties();
    [SerializeField]
    private float _explosionRadius = 10f;
    [SerializeField]
    private float _minimumSlideDistance = 10f;

    [SerializeField]
    private float _bulletDropAltitude = 20;
    /// <summary>
    /// DoubleSlideEnd adds ground height to _bulletDropAltitude, and the end of the departure
    /// restores it from this copy taken in Start.
    /// </summary>
    private float _bulletDropAltitudeInit;
    [SerializeField]
    private float _helicoArrivalTime = 2;
    [SerializeField]
    private float _helicoDescendDeceleration = 10;
    [SerializeField]
    private float _helicoBaseForwardSlope = 0.2f;
    [SerializeField]
    private float _helicoBalancingFrequency = 2;
    [SerializeField]
    private float _helicoBalancingMaxAngle = 20;
    [SerializeField]
    private float _bulletSpacing = 12f;
    /// <summary>
    /// Multiplies both the spacing and the time between bombs; stays 1 until BulletSpacing is set.
    /// </summary>
    private float _bulletSpacingRatio = 1f;
    [SerializeField]
    private float _timeBetweenTwoBullets = 0.4f;
    [SerializeField]
    protected float _bulletRandomLateralSpacing = 3f;
    [SerializeField]
    private float _bulletSpeed = 50f;
    private bool _inputsEnabled;

    [SerializeField]
    private TrailFeedback _trailProjectorPrefab;
    [SerializeField]
    private TrailFeedback _trailDecalPrefab;
    private TrailFeedback _trailFeedback;
    [SerializeField]
    private Color _aimingTrailFeedbackColor = new Color(1, 1, 0, 0);
    [SerializeField]
    private Color _aimingTooShortTrailFeedbackColor = new Color(1, 1, 1, 0);
    [SerializeField]
    private Color _launchedTrailFeedbackColor = new Color(1, 0, 0, 0);

    [SerializeField]
    private Pool _bombsPool = new Pool();
    [SerializeField]
    private Pool _explosionPool = new Pool();
    [SerializeField]
    private Pool _explosionDetectionPool = new Pool();

    /// <summary>
    /// DoubleSlideEnd overwrites this; LaunchBullet fires for _progress 0 through this value, so a
    /// pass tries to drop one bomb more than this count.
    /// </summary>
    private int _bulletsNumber = 20;

    public event Action doubleSlideShoot;
    public event Action doubleSlideHasPassed;

    private GameplayLoopTimer _launchBulletTimer = new GameplayLoopTimer();

    public override AbstractMagazine Magazine
    {
        get
        {
            return _magazine; 
        }
    }
    protected float ExplosionRadius 
    {
        set
        {
            _explosionRadius = value;
            ChangeExplosionRadius();
        }
    }
    protected float BulletSpacing
    {
        get
        {
            return _bulletSpacing * _bulletSpacingRatio;
        }

        // Example: base spacing 12 set to 6 gives ratio 0.5, so maxShells 20 becomes 40 and the
        // 0.4 s interval becomes 0.2 s, keeping the line a full magazine covers about the same
        // length. Only the first call rescales maxShells, but every call updates the ratio, the
        // timer duration and reloads the magazine.
        set
        {
            _bulletSpacingRatio = value / _bulletSpacing;
            if (_bulletSpacingModificationCount == 0)
            {
                _magazine.magazineProperties.maxShells = Mathf.RoundToInt((float)_magazine.magazineProperties.maxShells / _bulletSpacingRatio);
            }
            else
            {
                ValbezoDebug.LogError("You can't modify the bullet spacing twice!");
            }
            _launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;
            _magazine.Reload();
            ++_bulletSpacingModificationCount;
        }
    }
    private float TimeBetweenTwoBullets
    {
        get
        {
            return _timeBetweenTwoBullets * _bulletSpacingRatio;
        }
    }
    /// <summary>
    /// New bombs get their speed once, are parked far above the scene and deactivated until handed
    /// out.
    /// </summary>
    private void InitBombPool(GameObject go)
    {
        PowerProjectileDirectionnal bullet = go.GetComponent<PowerProjectileDirectionnal>();
        bullet.Speed = _bulletSpeed;
        go.transform.position = Vector3.up * 10000;
        Pool.DeactivateBasicFunction(go);
    }
    /// <summary>
    /// Detection areas are activated on creation and get the current explosion radius on their
    /// sphere collider.
    /// </summary>
    private void InitExplosionDetectionPool(GameObject go)
    {
        Pool.ActivateBasicFunction(go);
        InitExplosionDetection(go);
    }
    private void InitExplosionDetection(GameObject go)
    {
        go.GetComponent<SphereCollider>().radius = _explosionRadius;
    }

    /// <summary>
    /// Unsubscribes from the scene-exit event only if OnStartExitScene has not already done it.
    /// </summary>
    protected override void ExtraOnDestroy()
    {
        if (_registeredOnExitSceneExtra)
        {
            OnStartExitScene();
        }
    }
    void Start()
    {
        _launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;
        _launchBulletTimer.timerEndedEvent += LaunchBullet;

        _magazine.Start();
        _bulletDropAltitudeInit = _bulletDropAltitude;

        // Picks the projector-based trail on high quality settings and the decal-based one
        // otherwise; both are driven through the same TrailFeedback calls.
        if (Valbezo.QualityConfigSystem.Instance.CurrentConfig >= QualityConfig.HighConfig)
        {
            _trailFeedback = Instantiate(_trailProjectorPrefab) as TrailFeedback;
        }
        else
        {
            _trailFeedback = Instantiate(_trailDecalPrefab) as TrailFeedback;
        }

        // The trail is parented to the weapon and hidden until DoubleSlideBegin shows it.
        _trailFeedback.transform.parent = transform;
        _trailFeedback.gameObject.SetActive(false);

        _bombsPool.Start(this.gameObject,
            new Pool.Initializer(InitBombPool),
            new Pool.Initializer(Pool.ActivateBasicFunction),
            new Pool.Initializer(Pool.DeactivateBasicFunction));
        _explosionPool.Start(this.gameObject,
            new Pool.Initializer(Pool.DeactivateBasicFunction),
            new Pool.Initializer(Pool.ActivateBasicFunction),
            new Pool.Initializer(Pool.DeactivateBasicFunction));
        _explosionDetectionPool.Start(this.gameObject,
            new Pool.Initializer(InitExplosionDetectionPool),
            new Pool.Initializer(Pool.ActivateBasicFunction),
            new Pool.Initializer(Pool.DeactivateBasicFunction));

        _plane = Instantiate(_planePrefab) as GameObject;
        _helicoAnimation = _plane.GetComponentInChildren<Animation>();
        _plane.SetActive(false);

        // Starts the upgraded explosion pool here so it is ready if Upgrade later swaps it in.
        ExtraStart();
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitSceneExtra = true;
    }

    void Update()
    {

        // Returning before the magazine and timer updates freezes reload and firing intervals
        // while paused.
        if (InGameScene.Paused)
        {
            return;
        }
        ExtraUpdate();
        _magazine.Update();

        // The timer runs before the state switch, so a LaunchBullet that moves to the departure
        // state has its first departure step in the same frame.
        _launchBulletTimer.Update();

        switch (_currentState)
        {
            case EPowerState.E_POWER_STATE_AIMING:
                break;
            case EPowerState.E_POWER_STATE_HELICO_MOVE_IN:
                {
                    _planeProgress += Time.deltaTime;
                    _planeTotalProgress += Time.deltaTime;

                    // Time runs from negative up to zero. Example: arrival 2 s and interval 0.4 s
                    // start it at -2.4, with the plane 2.4 × speed behind _initPos and 10 × 5.76 =
                    // 57.6 above the drop altitude when deceleration is 10. At zero it is exactly
                    // over _initPos at drop altitude.
                    float time = _planeProgress - _helicoArrivalTime - TimeBetweenTwoBullets;

                    Vector3 position = _initPos + _planeSpeed * time * _powerDirection;
                    position.y = _helicoDescendDeceleration * time * time + _bulletDropAltitude;

                    // The vertical part of the heading starts clamped at 1 and shrinks to minus
                    // the base slope as time reaches zero, matching the constant pitch of the
                    // firing phase.
                    Vector3 forward = _powerDirection + (Mathf.Clamp((0.2f) * time * time, 0, 1) - _helicoBaseForwardSlope) * Vector3.up;
                    _plane.transform.rotation = ComputeHelicoRotation(forward);
                    _plane.transform.position = position;

                    if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                    {
                        _helicoAnimation.Play();
                    }

                    if (time >= 0)
                    {
                        _planeProgress = 0;
                        _launchBulletTimer.StartTimer();
                        // Moving timerTime 0.1 s short of the interval makes the first
                        // LaunchBullet come soon after firing begins instead of a full interval
                        // later.
                        _launchBulletTimer.timerTime = TimeBetweenTwoBullets - 0.1f;
                        _currentState = EPowerState.E_POWER_STATE_FIRING;
                    }
                    break;
                }
            case EPowerState.E_POWER_STATE_FIRING:
                {
                    _planeTotalProgress += Time.deltaTime;
                    Vector3 forward = _powerDirection - _helicoBaseForwardSlope * Vector3.up;
                    _plane.transform.rotation = ComputeHelicoRotation(forward);

                    // While firing, the plane moves in a straight line at the height it reached at
                    // the end of the approach.
                    _plane.transform.position += Time.deltaTime * _planeSpeed * _powerDirection;

                    if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                    {
                        _helicoAnimation.Play();
                    }
                    break;
                }
            case EPowerState.E_POWER_STATE_HELICO_MOVE_OUT:
                {
                    _planeTotalProgress += Time.deltaTime;
                    _planeProgress += Time.deltaTime;
                    float time = _planeProgress;

                    // The departure mirrors the approach: it starts from where the last tick left
                    // the plane and climbs from drop altitude as time squared grows.
                    Vector3 position = _helicoDeparturePos + _planeSpeed * time * _powerDirection;
                    position.y = _helicoDescendDeceleration * time * time + _bulletDropAltitude;

                    Vector3 forward = _powerDirection - (Mathf.Clamp((0.2f) * time * time, 0, 1) + _helicoBaseForwardSlope) * Vector3.up;
                    _plane.transform.rotation = ComputeHelicoRotation(forward);
                    _plane.transform.position = position;

                    if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                    {
                        _helicoAnimation.Play();
                    }


                    // The plane effect is stopped once, 1.1 s before the departure ends. If it is
                    // not playing, the plane is simply hidden.
                    if (!_planeFxStopped && time >= _helicoArrivalTime - 1.1f)
                    {
                        _planeFxStopped = true;
                        SimpleFx planeFx = _plane.GetComponent<SimpleFx>();
                        if (planeFx.Playing)
                        {
                            planeFx.StopFx(fx =>
                                {
                                    fx.SetActive(false);

                                }
                            );
                        }
                        else
                        {
                            _plane.SetActive(false);

                        }
                    }
                    if (time >= _helicoArrivalTime)
                    {
                        _planeProgress = 0;

                        _currentState = EPowerState.E_POWER_STATE_NONE;
                        // Undoes the ground height added in DoubleSlideEnd so the next pass starts
                        // from the configured altitude.
                        _bulletDropAltitude = _bulletDropAltitudeInit;
                        if (doubleSlideHasPassed != null)
                        {
                            doubleSlideHasPassed();
                        }
                    }
                    break;
                }


            default:
                break;

        }
    }
    /// <summary>
    /// Also reached from ExtraOnDestroy; clearing the flag keeps that path from running this twice.
    /// </summary>
    private void OnStartExitScene()
    {
        EnableInput(false);
        _launchBulletTimer.timerEndedEvent -= LaunchBullet;
        _magazine.Destroy();
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitSceneExtra = false;
    }
    /// <summary>
    /// Linear interpolation: coeff 0 gives vStart, 1 gives vEnd, 0.5 the midpoint.
    /// </summary>
    Vector3 ComputeSharePoint(Vector3 vStart, Vector3 vEnd, float coeff)
    {
        return vStart + coeff * (vEnd - vStart);
    }

    Quaternion ComputeHelicoRotation(Vector3 forward)
    {
        // Roll sways as a cosine of total pass time; with max angle 20 and frequency 2 it swings
        // between ±20° with a period of π ≈ 3.14 s. The up vector is tilted toward the line's
        // tangent by that angle.
        float planeTilt = Mathf.Deg2Rad * _helicoBalancingMaxAngle * Mathf.Cos(_helicoBalancingFrequency * _planeTotalProgress);
        var tilt = Mathf.Cos(planeTilt) * Vector3.up + Mathf.Sin(planeTilt) * _powerTangeant;
        return Quaternion.LookRotation(forward, tilt);
    }

    public override void EnableInput(bool enable)
    {
        InGameInputController inputController = InGameInputController.Instance;
        // The _inputsEnabled flag keeps the four handlers from being subscribed or removed twice.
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
    private void DoubleSlideCancel()
    {
        // Only an aiming gesture can be cancelled; once the plane is launched the pass runs to its
        // end.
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
    private bool DoubleSlideBegin()
    {
        // Returns true only when aiming actually starts; a pass in progress or an empty magazine
        // refuses the gesture.
        if (_currentState != EPowerState.E_POWER_STATE_NONE)
        {
            return false;
        }
        if (!_magazine.CanShoot())
        { // there is no bullet left, stop here 
            GameObject noAmmo = NoShootFeedback.Instance.GetNoAmmoInstance();
            if (noAmmo != null)
            {
                // Shows the no-ammo effect at the cursor; the instance disposes itself when its
                // effect finishes.
                noAmmo.transform.position = InGameCursor.Instance.PositionOnClosestGround;
                noAmmo.GetComponent<SimpleFx>().StartFx(
                    fx =>
                    {
                        fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
                    }
                );
            }
            return false;
        }

        _initPos = InGameCursor.Instance.PositionOnClosestGroundOnBeganGesture;
        _currentState = EPowerState.E_POWER_STATE_AIMING;
        _trailFeedback.gameObject.SetActive(true);
        // Places the trail immediately so it is correct before the first move event.
        DoubleSlideMove();
        return true;
    }

    private void DoubleSlideMove()
    {
        Vector3 position = InGameCursor.Instance.PositionOnClosestGround;

        // Cap on the drawn line is (maxShells − 1) spacings, at least one. Example: 20 shells with
        // spacing 12 gives 19 × 12 = 228.
        int _shootCountTmp = _magazine.magazineProperties.maxShells - 1 <= 0 ? 1 : _magazine.magazineProperties.maxShells - 1;

        // The trail returns the clamped end point in xyz and a distance in w; that w value chooses
        // between the too-short and normal aiming colours.
        Vector4 _posAndMaxDist = _trailFeedback.Move(_initPos, position, _shootCountTmp * BulletSpacing);
        _endPos = _posAndMaxDist.XYZ();
        float maxDist = _posAndMaxDist.w;
        if (maxDist < _minimumSlideDistance)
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
        {
            return;
        }
        // Uses the clamped end, so a line shorter than _minimumSlideDistance is treated as a
        // cancel.
        float length = (_endPos - _initPos).magnitude;
        if (length < _minimumSlideDistance)
        {
            _launchBulletTimer.Stop();
            DoubleSlideCancel();
            return;
        }
        if (doubleSlideShoot != null)
        {
            doubleSlideShoot();
        }
        _progress = 0;
        // Drop altitude becomes relative to the higher of the two ends so the plane clears both.
        _bulletDropAltitude += Mathf.Max(_initPos.y, _endPos.y);
        // The heading is flattened to the ground plane; the tangent is the horizontal
        // perpendicular used for sway and lateral scatter.
        _powerDirection = _endPos - _initPos;
        _powerDirection.y = 0;
        _powerDirection = _powerDirection.normalized;
        _powerTangeant = Vector3.Cross(_powerDirection, Vector3.up);

        // Example: length 60 and spacing 12 give 5, so ticks 0 to 5 aim at ratios 0, 0.2 … 1. The
        // minimum of 1 also keeps the ratio in LaunchBullet from dividing by zero.
        _bulletsNumber = Mathf.FloorToInt(length / BulletSpacing);
        _bulletsNumber += _bulletsNumber <= 0 ? 1 : 0;
        _planeProgress = 0;
        _planeTotalProgress = 0;
        _plane.SetActive(true);
        // The plane covers the line in one interval more than the bomb count: 60 / (0.4 × 6) = 25
        // units per second.
        _planeSpeed = length / (TimeBetweenTwoBullets * (_bulletsNumber + 1));
        _currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_IN;
        _planeFxStopped = false;
        _plane.GetComponent<SimpleFx>().StartFx();
        _trailFeedback.SetColor(_launchedTrailFeedbackColor);
    }
    void LaunchBullet()
    {
        // Tick number _bulletsNumber + 1 ends firing: the timer stops, the departure starts from
        // the plane's current position, and the magazine is reloaded.
        if (_progress > _bulletsNumber)
        {
            _launchBulletTimer.Stop();
            _helicoDeparturePos = _plane.transform.position;
            _currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_OUT;
            _trailFeedback.gameObject.SetActive(false);
            _magazine.Reload();
            return;
        }

        float shotRatio = (float)(_progress) / (float)_bulletsNumber;
        Vector3 autoAim = ComputeSharePoint(_initPos, _endPos, shotRatio);

        // Each bomb lands at a random sideways offset of up to ± the lateral spacing, then is
        // snapped to terrain height.
        float bulletRandomLateralSpacing = UnityEngine.Random.Range(-_bulletRandomLateralSpacing, _bulletRandomLateralSpacing);
        Vector3 shootPointInit = autoAim + _powerTangeant * bulletRandomLateralSpacing;
        float height = TerrainManager.Instance.SampleHeight(shootPointInit);


        shootPointInit.y = height;
        // The tick still advances when the magazine refuses a bullet, so the pass keeps its length
        // with fewer bombs.
        if (_magazine.UseABullet())
        {
            Shoot(_plane.transform.position,
                shootPointInit,
                null
                );
        }
        _progress++;
    }
    private void Shoot(Vector3 start, Vector3 aimPosition, Hittable target)
    {
        GameObject bullet = _bombsPool.GetInstance();
        if (bullet != null)
        {
            PowerProjectileDirectionnal bulletScript = bullet.GetComponent<PowerProjectileDirectionnal>();
            bulletScript.SetSource(start);
            bulletScript.SetTarget(aimPosition);
            // The first callback returns the projectile to the pool; the second explodes at the
            // projectile's own position.
            bulletScript.StartFx(
                projectile =>
                {
                    _bombsPool.DisposeInstance(projectile);

                },
                sender =>
                {
                    Explosion(sender.transform.position);
                }
            );
        }
    }

    private void Explosion(Vector3 position)
    {
        ExplosionFx(position);

        GameObject expl = _explosionDetectionPool.GetInstance();
        if (expl != null)
        {
            expl.transform.position = position;
            // The pooled trigger area calls ExplosionDetectionDone once it has detected.
            expl.GetComponent<TriggersAreaDetection>().StartTrigger(ExplosionDetectionDone);
        }

    }

    private void ExplosionFx(Vector3 position)
    {
        GameObject explosion = _explosionPool.GetInstance();
        if (explosion != null)
        {
            explosion.transform.position = position;
            // Capturing the pool keeps disposal going to the pool that issued this instance, even
            // if an upgrade swaps _explosionPool before the effect ends.
            Pool pool = _explosionPool;
            explosion.GetComponent<SimpleFx>().StartFx(
                sender =>
                {
                    pool.DisposeInstance(sender);
                    ExtraExplosionHasEnded(sender.transform.position);

                }
            );
            ExtraExplosionFx(position);
        }
        else
        {
            // With no pooled effect available, subclasses are still told the explosion has ended.
            ExtraExplosionHasEnded(position);
        }
    }

    protected virtual void ExtraExplosionFx(Vector3 position)
    {

    }

    private void ExplosionDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in sender.Detect())
        {
            // Every detected Hittable takes the current damage properties once; the area is then
            // stopped and returned to its pool.
            hittable.Hit(_explosionDamage);
        }
        sender.StopTrigger();
        _explosionDetectionPool.DisposeInstance(sender.gameObject);
    }

    private void ChangeExplosionRadius()
    {
        // Re-applies the radius to every detection instance so existing pooled areas match the new
        // value.
        _explosionDetectionPool.ApplyOnAll(InitExplosionDetection);
    }

    protected void ChangeExplosionPool(Pool newPool)
    {
        _explosionPool = newPool;
    }

    protected virtual void ExtraUpdate()
    {

    }

    protected virtual void ExtraExplosionHasEnded(Vector3 position)
    {

    }

    protected void ExtraStart()
    {
        _upgradedDamageExplosionFxPool.Start(this.gameObject,
            new Pool.Initializer(Pool.DeactivateBasicFunction),
            new Pool.Initializer(Pool.ActivateBasicFunction),
            new Pool.Initializer(Pool.DeactivateBasicFunction));
    }

    public override AbstractWeapon.EWeapon Type
    {
        get
        {
            return EWeapon.E_MINESDROPER;
        }
    }
    /// <summary>
    /// Each upgrade replaces one tuning value with its serialized upgraded counterpart. The damage
    /// upgrade also swaps in the explosion effect pool prepared by ExtraStart. The density upgrade
    /// goes through BulletSpacing, which rescales shells and timing.
    /// </summary>
    public override void Upgrade(EUpgradeType eUpgrade)
    {
        switch (eUpgrade)
        {
            case EUpgradeType.E_RELOAD_TIME_REDUCED:
                _magazine.ReloadTime = _upgradedMagazineReloadTime;
                break;
            case EUpgradeType.E_TRAIL_WIDTH_IMPROVED:
                _bulletRandomLateralSpacing = _upgradedBulletRandomLateralSpacing;
                break;
            case EUpgradeType.E_DAMAGE_IMPROVED:
                _explosionDamage = _upgradedExplosionDamage;
                ChangeExplosionPool(_upgradedDamageExplosionFxPool);
                break;
            case EUpgradeType.E_SHOT_DENSITY_IMPROVED:
                BulletSpacing = _upgradedBulletSpacing;
                break;
            default:
                // Any other upgrade type is only logged and changes nothing.
                ValbezoDebug.LogError("This weapon does not support "+eUpgrade);
                break;
        }
    }

    [SerializeField]
    private float _upgradedBulletSpacing = 1f;
    [SerializeField]
    private DamageProperties _upgradedExplosionDamage = new DamageProperties();
    [SerializeField]
    private float _upgradedBulletRandomLateralSpacing = 10f;
    [SerializeField]
    private float _upgradedMagazineReloadTime = 1f;
    [SerializeField]
    private Pool _upgradedDamageExplosionFxPool = new Pool();

}
