/*
 * Two-finger slide air strike (bomb trail, napalm). While the fingers slide, a dotted trail shows
 * the line from where the gesture began to the fingers, as long as the magazine allows (yellow, or
 * white while too short to launch). On release a helicopter comes down onto the line, flies along
 * it dropping one bomb every TimeBetweenTwoBullets (each uses a shell and lands at a random lateral
 * offset), then climbs away, and the magazine reloads. Each bomb explodes where it lands: an
 * explosion effect, and every Hittable in the explosion radius is hit with _explosionDamage.
 * Subclasses give the type and the upgrades, and may add to Start and to the end of explosions.
 */
using System;
using UnityEngine;
using Valbezo;

/// <summary>
/// Drives a two-finger slide air strike through the state held in _currentState. The state goes
/// NONE, then AIMING while the fingers slide, then HELICO_MOVE_IN while the helicopter descends to
/// the start of the line, then FIRING while it flies along the line, then HELICO_MOVE_OUT while it
/// climbs away, and back to NONE. Input handlers move the state from NONE to AIMING and from AIMING
/// to MOVE_IN. Update moves the helicopter on each unpaused frame and switches to FIRING.
/// _launchBulletTimer calls LaunchBullet, which drops the bombs and, after the last one, switches
/// to MOVE_OUT and reloads the magazine. Each bomb ends in Explosion, which hits through HitInArea
/// and calls ExtraExplosionHasEnded.
/// </summary>
public abstract class WeaponTrailDrop : AbstractWeapon
{
	private enum EPowerState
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
	private float _explosionRadius = 10.0f;
	[SerializeField]
	private float _minimumSlideDistance = 10.0f;
	[SerializeField]
	private GameObject _planePrefab;
	[SerializeField]
	private float _bulletDropAltitude = 20.0f;
	[SerializeField]
	private float _helicoArrivalTime = 2.0f;
	[SerializeField]
	private float _helicoDescendDeceleration = 10.0f;
	[SerializeField]
	private float _helicoBaseForwardSlope = 0.2f;
	[SerializeField]
	private float _helicoBalancingFrequency = 2.0f;
	[SerializeField]
	private float _helicoBalancingMaxAngle = 20.0f;
	[SerializeField]
	private float _bulletSpacing = 12.0f;
	[SerializeField]
	private float _timeBetweenTwoBullets = 0.4f;
	[SerializeField]
	protected float _bulletRandomLateralSpacing = 3.0f;
	[SerializeField]
	private float _bulletSpeed = 50.0f;

	[SerializeField]
	private TrailFeedback _trailProjectorPrefab;
	[SerializeField]
	private TrailFeedback _trailDecalPrefab;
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
	/// Only one strike runs at a time. A new gesture is refused unless this is NONE.
	/// </summary>
	private EPowerState _currentState = EPowerState.E_POWER_STATE_NONE;
	/// <summary>
	/// Ground point under the fingers when the gesture began. The line of the strike starts here.
	/// </summary>
	private Vector3 _initPos;
	/// <summary>
	/// End of the trail as TrailFeedback.Move returned it, which is limited by the strike's maximum
	/// length.
	/// </summary>
	private Vector3 _endPos;
	private Vector3 _powerDirection;
	/// <summary>
	/// Horizontal vector at a right angle to the line. It is used for the lateral scatter of the
	/// bombs and for the helicopter's sway.
	/// </summary>
	private Vector3 _powerTangeant;
	private Vector3 _helicoDeparturePos;
	/// <summary>
	/// Index of the next drop. It runs from 0 to _bulletsNumber inclusive, so a strike has
	/// _bulletsNumber + 1 drop steps.
	/// </summary>
	private int _progress;
	private int _bulletsNumber = 20;
	/// <summary>
	/// BulletSpacing set divided by the serialized _bulletSpacing. It scales both the spacing and
	/// the time between two bombs.
	/// </summary>
	private float _bulletSpacingRatio = 1.0f;
	private int _bulletSpacingModificationCount = 0;
	/// <summary>
	/// Serialized drop altitude, copied in Start. Each launch raises _bulletDropAltitude above the
	/// terrain, and the end of MOVE_OUT restores it from this copy.
	/// </summary>
	private float _bulletDropAltitudeInit;
	private float _planeSpeed;
	/// <summary>
	/// Time spent in the current helicopter phase. _planeTotalProgress counts the whole strike and
	/// drives the sway.
	/// </summary>
	private float _planeProgress;
	private float _planeTotalProgress;
	private bool _planeFxStopped;
	private GameObject _plane;
	private Animation _helicoAnimation;
	private TrailFeedback _trailFeedback;
	private GameplayLoopTimer _launchBulletTimer = new GameplayLoopTimer();
	private bool _inputsEnabled = false;
	private bool _registeredOnExitSceneExtra = false;

	public event Action doubleSlideShoot;
	public event Action doubleSlideHasPassed;

	public override AbstractMagazine Magazine
	{
		get { return _magazine; }
	}

	/// <summary>
	/// Distance between two bombs along the line. Setting it (an upgrade, once) scales the time
	/// between two bombs and the magazine size by the same ratio, so the length of a strike stays
	/// the same, and refills the magazine.
	/// </summary>
	protected float BulletSpacing
	{
		get { return _bulletSpacing * _bulletSpacingRatio; }
		set
		{
			// The ratio is always taken against the serialized spacing. For example, with
			// _bulletSpacing 12, setting 6 gives a ratio of 0.5: maxShells goes from 20 to 40 and
			// the time between bombs from 0.4 to 0.2. A second set still changes the ratio and the
			// timer, but not maxShells.
			_bulletSpacingRatio = value / _bulletSpacing;
			if(_bulletSpacingModificationCount == 0)
			{
				_magazine.magazineProperties.maxShells = Mathf.RoundToInt((float)_magazine.magazineProperties.maxShells / _bulletSpacingRatio);
			}
			else
			{
				ValbezoDebug.LogError("[WeaponTrailDrop] You can't modify the bullet spacing twice!");
			}
			// The timer's duration was taken from the old ratio in Start, so it is refreshed here.
			_launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;
			_magazine.Reload();
			++_bulletSpacingModificationCount;
		}
	}

	private float TimeBetweenTwoBullets
	{
		get { return _timeBetweenTwoBullets * _bulletSpacingRatio; }
	}

	protected virtual void ExtraStart()
	{
	}

	protected virtual void ExtraUpdate()
	{
	}

	/// <summary>
	/// Called where a bomb exploded, once its explosion effect has ended.
	/// </summary>
	protected virtual void ExtraExplosionHasEnded(Vector3 position)
	{
	}

	protected void ChangeExplosionPool(Pool newPool)
	{
		_explosionPool = newPool;
	}

	protected override void ExtraOnDestroy()
	{
		if(_registeredOnExitSceneExtra)
		{
			OnStartExitScene();
		}
	}

	private void Start()
	{
		_launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;
		_launchBulletTimer.timerEndedEvent += LaunchBullet;
		_magazine.Start();
		_bulletDropAltitudeInit = _bulletDropAltitude;

		// High quality configurations use the projector trail; the others use the decal trail.
		TrailFeedback trailPrefab = QualityConfigSystem.Instance.CurrentConfig >= QualityConfig.HighConfig ? _trailProjectorPrefab : _trailDecalPrefab;
		_trailFeedback = Instantiate(trailPrefab) as TrailFeedback;
		_trailFeedback.transform.parent = transform;
		_trailFeedback.gameObject.SetActive(false);

		_bombsPool.Start(gameObject, InitBombPool, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_explosionPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_explosionDetectionPool.Start(gameObject, InitExplosionDetectionPool, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

		// One helicopter is made per weapon, reused for every strike and hidden between strikes.
		_plane = Instantiate(_planePrefab) as GameObject;
		_helicoAnimation = _plane.GetComponentInChildren<Animation>();
		_plane.SetActive(false);

		ExtraStart();
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitSceneExtra = true;
	}

	private void InitBombPool(GameObject go)
	{
		// Bomb speed is set once, when the pool creates each bomb.
		go.GetComponent<PowerProjectileDirectionnal>().Speed = _bulletSpeed;
		go.transform.position = Vector3.up * 10000.0f;
		Pool.DeactivateBasicFunction(go);
	}

	private void InitExplosionDetectionPool(GameObject go)
	{
		go.GetComponent<SphereCollider>().radius = _explosionRadius;
		Pool.DeactivateBasicFunction(go);
	}

	private void OnStartExitScene()
	{
		// Input is disabled first, so no new gesture can begin while the timer and the magazine
		// are being released.
		EnableInput(false);
		_launchBulletTimer.timerEndedEvent -= LaunchBullet;
		_magazine.Destroy();
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitSceneExtra = false;
	}

	private void Update()
	{
		if(InGameScene.Paused)
		{
			return;
		}
		ExtraUpdate();
		_magazine.Update();
		_launchBulletTimer.Update();

		switch(_currentState)
		{
		case EPowerState.E_POWER_STATE_HELICO_MOVE_IN:
		{
			_planeProgress += Time.deltaTime;
			_planeTotalProgress += Time.deltaTime;
			// Negative until the helicopter reaches the start of the line.
			float time = _planeProgress - _helicoArrivalTime - TimeBetweenTwoBullets;
			// Time runs up from minus the arrival time plus one interval, reaching 0 at the start
			// of the line. With arrival 2 and interval 0.4, it starts at -2.4: the helicopter is
			// 2.4 × speed back along the line, at a height of 10 × 5.76 + altitude, which is 57.6
			// above the drop altitude with the default deceleration.
			Vector3 position = _initPos + _planeSpeed * time * _powerDirection;
			position.y = _helicoDescendDeceleration * time * time + _bulletDropAltitude;
			// The nose points up while the helicopter is far and ends tipped down by
			// _helicoBaseForwardSlope. At time -2.4 the term clamps to 1, giving +0.8; at time 0
			// it gives -0.2.
			Vector3 forward = _powerDirection + (Mathf.Clamp(0.2f * time * time, 0, 1) - _helicoBaseForwardSlope) * Vector3.up;
			MovePlane(position, forward);
			// The check runs after the move, so on the last frame of the descent the helicopter
			// may pass the start of the line by up to one frame of travel.
			if(time >= 0)
			{
				_planeProgress = 0;
				_launchBulletTimer.StartTimer();
				_launchBulletTimer.timerTime = TimeBetweenTwoBullets - 0.1f;
				_currentState = EPowerState.E_POWER_STATE_FIRING;
			}
			break;
		}
		case EPowerState.E_POWER_STATE_FIRING:
			_planeTotalProgress += Time.deltaTime;
			// The position steps on from wherever the helicopter stands, so FIRING continues from
			// the end of the descent in a straight level line at _planeSpeed.
			MovePlane(_plane.transform.position + Time.deltaTime * _planeSpeed * _powerDirection, _powerDirection - _helicoBaseForwardSlope * Vector3.up);
			break;
		case EPowerState.E_POWER_STATE_HELICO_MOVE_OUT:
		{
			_planeTotalProgress += Time.deltaTime;
			_planeProgress += Time.deltaTime;
			float time = _planeProgress;
			// The climb mirrors the descent: time counts up from 0 at the departure point. At time
			// 2, with the default deceleration, the helicopter is 40 above the drop altitude and
			// still moving along the line.
			Vector3 position = _helicoDeparturePos + _planeSpeed * time * _powerDirection;
			position.y = _helicoDescendDeceleration * time * time + _bulletDropAltitude;
			Vector3 forward = _powerDirection - (Mathf.Clamp(0.2f * time * time, 0, 1) + _helicoBaseForwardSlope) * Vector3.up;
			MovePlane(position, forward);

			// The helicopter effect starts stopping 1.1 s before the climb ends, and the
			// helicopter is hidden when the stop completes. If the effect is not playing, the
			// helicopter is hidden at once. _planeFxStopped makes this happen only once per
			// strike.
			if(!_planeFxStopped && time >= _helicoArrivalTime - 1.1f)
			{
				_planeFxStopped = true;
				SimpleFx planeFx = _plane.GetComponent<SimpleFx>();
				if(planeFx.Playing)
				{
					planeFx.StopFx((GameObject fx) => fx.SetActive(false));
				}
				else
				{
					_plane.SetActive(false);
				}
			}
			// The strike ends here. The state returns to NONE, which lets a new gesture begin, and
			// the drop altitude is restored for the next launch.
			if(time >= _helicoArrivalTime)
			{
				_planeProgress = 0;
				_currentState = EPowerState.E_POWER_STATE_NONE;
				_bulletDropAltitude = _bulletDropAltitudeInit;
				if(doubleSlideHasPassed != null)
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

	private void MovePlane(Vector3 position, Vector3 forward)
	{
		// The helicopter sways around its way, tilting toward its side.
		float planeTilt = Mathf.Deg2Rad * _helicoBalancingMaxAngle * Mathf.Cos(_helicoBalancingFrequency * _planeTotalProgress);
		// The up vector leans toward the side of the line by up to _helicoBalancingMaxAngle. With
		// the defaults of 20° and frequency 2, the lean is 20° at the start and swings back and
		// forth with a period of about 3.14 s.
		Vector3 up = Mathf.Cos(planeTilt) * Vector3.up + Mathf.Sin(planeTilt) * _powerTangeant;
		_plane.transform.rotation = Quaternion.LookRotation(forward, up);
		_plane.transform.position = position;
		// The animation is restarted whenever it has stopped, so it keeps playing for as long as
		// the helicopter moves.
		if(_helicoAnimation != null && !_helicoAnimation.isPlaying)
		{
			_helicoAnimation.Play();
		}
	}

	public override void EnableInput(bool enable)
	{
		InGameInputController inputController = InGameInputController.Instance;
		// The flag stops a second enable from subscribing the handlers twice.
		if(enable && !_inputsEnabled)
		{
			inputController.weaponDoubleSlideEvents.begin += DoubleSlideBegin;
			inputController.weaponDoubleSlideEvents.move += DoubleSlideMove;
			inputController.weaponDoubleSlideEvents.end += DoubleSlideEnd;
			inputController.weaponDoubleSlideEvents.cancel += DoubleSlideCancel;
			_inputsEnabled = true;
		}
		else if(!enable && _inputsEnabled && inputController != null)
		{
			inputController.weaponDoubleSlideEvents.begin -= DoubleSlideBegin;
			inputController.weaponDoubleSlideEvents.move -= DoubleSlideMove;
			inputController.weaponDoubleSlideEvents.end -= DoubleSlideEnd;
			inputController.weaponDoubleSlideEvents.cancel -= DoubleSlideCancel;
			_inputsEnabled = false;
		}
	}

	private bool DoubleSlideBegin()
	{
		// Returning false refuses the gesture, here because a strike is already in progress.
		if(_currentState != EPowerState.E_POWER_STATE_NONE)
		{
			return false;
		}
		if(!_magazine.CanShoot())
		{
			GameObject noAmmo = NoShootFeedback.Instance.GetNoAmmoInstance();
			if(noAmmo != null)
			{
				noAmmo.transform.position = InGameCursor.Instance.PositionOnClosestGround;
				noAmmo.GetComponent<SimpleFx>().StartFx((GameObject fx) => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose());
			}
			return false;
		}

		// The line starts where the fingers first touched, not where they are now.
		_initPos = InGameCursor.Instance.PositionOnClosestGroundOnBeganGesture;
		_currentState = EPowerState.E_POWER_STATE_AIMING;
		_trailFeedback.gameObject.SetActive(true);
		// Called once so the trail appears at once, before the first move event.
		DoubleSlideMove();
		return true;
	}

	private void DoubleSlideMove()
	{
		// The maximum length is one spacing fewer than the magazine size, and at least one
		// spacing. For example, 20 shells and a spacing of 12 give 19 × 12 = 228.
		int maxBullets = _magazine.magazineProperties.maxShells - 1 <= 0 ? 1 : _magazine.magazineProperties.maxShells - 1;
		// Move returns the clamped end in xyz and the trail length in w.
		Vector4 endAndLength = _trailFeedback.Move(_initPos, InGameCursor.Instance.PositionOnClosestGround, maxBullets * BulletSpacing);
		_endPos = endAndLength.XYZ();
		_trailFeedback.SetColor(endAndLength.w < _minimumSlideDistance ? _aimingTooShortTrailFeedbackColor : _aimingTrailFeedbackColor);
	}

	private void DoubleSlideCancel()
	{
		// A cancel after launch is ignored, so a strike that has begun always runs to its end.
		if(_currentState == EPowerState.E_POWER_STATE_AIMING)
		{
			_currentState = EPowerState.E_POWER_STATE_NONE;
			_launchBulletTimer.Stop();
			_plane.SetActive(false);
			_trailFeedback.gameObject.SetActive(false);
		}
	}

	private void DoubleSlideEnd()
	{
		if(_currentState != EPowerState.E_POWER_STATE_AIMING)
		{
			return;
		}
		float length = (_endPos - _initPos).magnitude;
		// A release shorter than the minimum slide distance is handled as a cancel and uses no
		// ammo.
		if(length < _minimumSlideDistance)
		{
			DoubleSlideCancel();
			return;
		}
		if(doubleSlideShoot != null)
		{
			doubleSlideShoot();
		}
		ValbezoDebug.Log("[WeaponTrailDrop] " + Type + " strike launched along " + length + " m");

		_progress = 0;
		// Raises the drop altitude above the higher end of the line. For example, ends at heights
		// 5 and 12 with a base of 20 give 32.
		_bulletDropAltitude += Mathf.Max(_initPos.y, _endPos.y);
		_powerDirection = _endPos - _initPos;
		// The direction is flattened, so the helicopter flies level along the line whatever the
		// slope of the ground.
		_powerDirection.y = 0;
		_powerDirection = _powerDirection.normalized;
		_powerTangeant = Vector3.Cross(_powerDirection, Vector3.up);
		// For example, a length of 100 with a spacing of 12 gives 8. The count is never less than
		// 1.
		_bulletsNumber = Mathf.Max(1, Mathf.FloorToInt(length / BulletSpacing));
		_planeProgress = 0;
		_planeTotalProgress = 0;
		_plane.SetActive(true);
		// The helicopter covers the line in _bulletsNumber + 1 intervals. With length 100, 8 bombs
		// and 0.4 s per interval, the speed is 100 / 3.6, about 27.8 per second.
		_planeSpeed = length / (TimeBetweenTwoBullets * (_bulletsNumber + 1));
		_currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_IN;
		_planeFxStopped = false;
		_plane.GetComponent<SimpleFx>().StartFx();
		_trailFeedback.SetColor(_launchedTrailFeedbackColor);
	}

	private void LaunchBullet()
	{
		// The call after the last drop, when _progress reaches _bulletsNumber + 1, ends firing.
		if(_progress > _bulletsNumber)
		{
			_launchBulletTimer.Stop();
			_helicoDeparturePos = _plane.transform.position;
			_currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_OUT;
			_trailFeedback.gameObject.SetActive(false);
			// The magazine reloads only once the strike has finished dropping.
			_magazine.Reload();
			return;
		}

		// Drop k lands at k / _bulletsNumber of the line, so the first drop lands on _initPos and
		// the last on _endPos. With 8, the drops fall at every eighth of the line.
		Vector3 aim = _initPos + ((float)_progress / (float)_bulletsNumber) * (_endPos - _initPos);
		aim += _powerTangeant * UnityEngine.Random.Range(-_bulletRandomLateralSpacing, _bulletRandomLateralSpacing);
		// The aim is put back on the terrain after the lateral scatter.
		aim.y = TerrainManager.Instance.SampleHeight(aim);
		// When the magazine refuses a bullet, that drop is skipped, but _progress still advances.
		if(_magazine.UseABullet())
		{
			// The bomb starts from the helicopter's current position, not from a point straight
			// above the aim.
			DropBomb(_plane.transform.position, aim);
		}
		_progress++;
	}

	private void DropBomb(Vector3 start, Vector3 aimPosition)
	{
		GameObject bomb = _bombsPool.GetInstance();
		if(bomb != null)
		{
			PowerProjectileDirectionnal projectile = bomb.GetComponent<PowerProjectileDirectionnal>();
			projectile.SetSource(start);
			projectile.SetTarget(aimPosition);
			projectile.StartFx((GameObject usedBomb) => _bombsPool.DisposeInstance(usedBomb),
			                   (GameObject sender) => Explosion(sender.transform.position));
		}
	}

	private void Explosion(Vector3 position)
	{
		GameObject explosion = _explosionPool.GetInstance();
		if(explosion != null)
		{
			explosion.transform.position = position;
			Pool pool = _explosionPool;
			// The callback uses the position captured here, so the hook receives the bomb's
			// explosion point after the effect is over.
			explosion.GetComponent<SimpleFx>().StartFx((GameObject sender) =>
			{
				pool.DisposeInstance(sender);
				ExtraExplosionHasEnded(position);
			});
		}
		else
		{
			// With no effect instance available, the hook is called at once so the subclass still
			// reacts.
			ExtraExplosionHasEnded(position);
		}

		// Damage is started at once, independent of the effect. The detection radius is the one
		// set when the pool created each detection object.
		HitInArea(_explosionDetectionPool, position, _explosionDamage);
	}
}
