/*
 * Long-press weapons (mortar): holding a finger loads the shot for LoadingDuration seconds; once
 * loaded, lifting the finger fires a shell from the bunker that flies an arc for
 * ProjectileFlyingTime seconds to the ground under the finger and explodes there: an explosion
 * effect, and every Hittable in the explosion radius is hit with _explosionDamage. Nothing is
 * fired out of range (the range ring blinks) or with an empty magazine (no-ammo feedback).
 * Events follow the gesture for the tutorial: loaded, shot (true when a shell left), hit and
 * cancelled. Subclasses add to Start, to each explosion and to each Hittable it hits.
 */
using System;
using UnityEngine;

/// <summary>
/// Runs the long-press gesture for weapons that fire in an arc and explode. EnableInput hooks four
/// input events: LongPressBegin checks the magazine and returns the hold time, LongPressLoaded arms
/// _loaded, and LongPressEnd fires only when armed. Shoot checks the range, spends a shell and
/// sends a pooled parabolic projectile from the bunker. The projectile's arrival calls Explosion,
/// which places an effect and a detection sphere; when detection is done, each Hittable found takes
/// _explosionDamage. Start starts the magazine and the three pools, then subscribes to the scene
/// exit, which unhooks input and destroys the magazine once.
/// </summary>
public abstract class WeaponParabolicExplosive : AbstractWeapon
{
	[SerializeField]
	protected SimpleMagazineController _magazine = new SimpleMagazineController();
	[SerializeField]
	private DamageProperties _explosionDamage = new DamageProperties();
	[SerializeField]
	private RangeProperties _range = new RangeProperties();
	[SerializeField]
	private float _loadingDuration = 1.0f;
	[SerializeField]
	private float _projectileFlyingTime = 1.5f;
	[SerializeField]
	private float _explosionRadius = 10.0f;
	[SerializeField]
	private float _upgradedExplosionRadius = 15.0f;
	[SerializeField]
	private Pool _projectilePool = new Pool();
	[SerializeField]
	private Pool _explosionPool = new Pool();
	[SerializeField]
	private Pool _explosionDetectionPool = new Pool();

	/// <summary>
	/// Set by finishLoading and cleared on begin, cancel and release, so a finger lifted before the
	/// loading time has passed does not fire.
	/// </summary>
	private bool _loaded = false;
	private bool _inputsEnabled = false;
	/// <summary>
	/// True while OnStartExitScene is subscribed. It lets ExtraOnDestroy unsubscribe and release
	/// the magazine when the weapon is destroyed before the scene exit event.
	/// </summary>
	private bool _registeredOnExitSceneExtra = false;

	public event Action longPressLoaded;
	public event Action longPressCanceled;
	public event Action longPressHit;
	public event Action<bool> longPressShoot;

	public override AbstractMagazine Magazine
	{
		get { return _magazine; }
	}

	public override float LoadingDuration
	{
		get { return _loadingDuration; }
	}

	protected float ProjectileFlyingTime
	{
		set { _projectileFlyingTime = value; }
	}

	/// <summary>
	/// Read by the next LongPressBegin as the hold time.
	/// </summary>
	protected float LoadingTime
	{
		set { _loadingDuration = value; }
	}

	protected void UpgradeExplosionSize()
	{
		_explosionRadius = _upgradedExplosionRadius;
		// Detection objects took the old radius when the pool created them, so the existing ones
		// are resized here as well.
		_explosionDetectionPool.ApplyOnAll(InitExplosionDetection);
	}

	protected virtual void ExtraStart()
	{
	}

	protected virtual void ExtraExplosion(Vector3 position)
	{
	}

	protected virtual void ExtraHitInExplosion(Hittable hittable)
	{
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
		_magazine.Start();
		_projectilePool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_explosionPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_explosionDetectionPool.Start(gameObject, InitExplosionDetectionPool, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

		ExtraStart();
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitSceneExtra = true;
	}

	private void InitExplosionDetectionPool(GameObject go)
	{
		InitExplosionDetection(go);
		Pool.DeactivateBasicFunction(go);
	}

	private void InitExplosionDetection(GameObject go)
	{
		go.GetComponent<SphereCollider>().radius = _explosionRadius;
	}

	private void OnStartExitScene()
	{
		// Unsubscribing first makes this run once, whether it is reached from the event or from
		// ExtraOnDestroy.
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitSceneExtra = false;
		EnableInput(false);
		_magazine.Destroy();
	}

	private void Update()
	{
		if(InGameScene.Paused)
		{
			return;
		}
		_magazine.Update();
	}

	public override void EnableInput(bool enable)
	{
		InGameInputController inputController = InGameInputController.Instance;
		if(enable && !_inputsEnabled)
		{
			inputController.weaponSimpleLongPressEvents.begin += LongPressBegin;
			inputController.weaponSimpleLongPressEvents.finishLoading += LongPressLoaded;
			inputController.weaponSimpleLongPressEvents.end += LongPressEnd;
			inputController.weaponSimpleLongPressEvents.cancel += LongPressCancel;
			// The flag stops a second enable from subscribing the handlers twice, and stops a
			// disable that had no enable before it from doing anything.
			_inputsEnabled = true;
		}
		else if(!enable && _inputsEnabled && inputController != null)
		{
			inputController.weaponSimpleLongPressEvents.begin -= LongPressBegin;
			inputController.weaponSimpleLongPressEvents.finishLoading -= LongPressLoaded;
			inputController.weaponSimpleLongPressEvents.end -= LongPressEnd;
			inputController.weaponSimpleLongPressEvents.cancel -= LongPressCancel;
			_inputsEnabled = false;
		}
	}

	/// <summary>
	/// Returns how long the finger must stay, or a negative value to refuse the gesture.
	/// </summary>
	private float LongPressBegin()
	{
		_loaded = false;
		// A negative return refuses the gesture. The no-ammo feedback plays only when the magazine
		// is empty; any other refusal is silent.
		if(!_magazine.CanShoot())
		{
			if(_magazine.magazineProperties.Empty)
			{
				PlayNoAmmoFeedback(InGameCursor.Instance.PositionOnClosestGround);
			}
			return -1.0f;
		}
		return _loadingDuration;
	}

	private void LongPressLoaded()
	{
		_loaded = true;
		if(longPressLoaded != null)
		{
			longPressLoaded();
		}
	}

	private void LongPressCancel()
	{
		_loaded = false;
		if(longPressCanceled != null)
		{
			longPressCanceled();
		}
	}

	private void LongPressEnd()
	{
		if(!_loaded)
		{
			return;
		}
		// Cleared before shooting, so a second end event with no new loading cannot fire again.
		_loaded = false;
		bool shot = Shoot(InGameCursor.Instance.PositionOnClosestGround);
		if(longPressShoot != null)
		{
			longPressShoot(shot);
		}
	}

	private bool Shoot(Vector3 target)
	{
		Vector3 start = Bunker.Instance.GetStartPoint();
		// Range is tested on squared distance, which avoids a square root: a target 30 units from
		// the bunker is tested as 900.
		if(_range.IsOutOfSqrRange((target - start).sqrMagnitude))
		{
			RangeFeedback rangeFeedback = RangeFeedback.GetInstance(_range.eRange);
			if(rangeFeedback != null)
			{
				rangeFeedback.BlinkFeedback();
			}
			return false;
		}
		// Range is checked before a shell is spent, so a release out of range costs no ammo.
		if(!_magazine.UseABullet())
		{
			PlayNoAmmoFeedback(target);
			return false;
		}

		GameObject shell = _projectilePool.GetInstance();
		if(shell != null)
		{
			Pool pool = _projectilePool;
			PowerProjectileParabolic projectile = shell.GetComponent<PowerProjectileParabolic>();
			projectile.Init(_projectileFlyingTime, start, target);
			// The first callback returns the shell to its pool. The second explodes at the shell's
			// position when it lands.
			projectile.StartFx((GameObject usedShell) => pool.DisposeInstance(usedShell),
			                   (GameObject sender) => Explosion(sender.transform.position));
		}
		// Returns true once a shell is spent, even when the pool had no projectile to send.
		return true;
	}

	/// <summary>
	/// Protected so that subclasses can add explosions. Every call, including those, raises
	/// longPressHit and calls ExtraExplosion, so an override that calls Explosion must guard
	/// against re-entering itself, as the grenade does with _explosingExtra.
	/// </summary>
	protected void Explosion(Vector3 position)
	{
		GameObject explosion = _explosionPool.GetInstance();
		if(explosion != null)
		{
			Pool pool = _explosionPool;
			explosion.transform.position = position;
			explosion.GetComponent<SimpleFx>().StartFx((GameObject sender) => pool.DisposeInstance(sender));
		}

		GameObject detection = _explosionDetectionPool.GetInstance();
		if(detection != null)
		{
			detection.transform.position = position;
			// Damage is not applied in this frame; it waits for the trigger's callback,
			// ExplosionDetectionDone.
			detection.GetComponent<TriggersAreaDetection>().StartTrigger(ExplosionDetectionDone);
		}

		ExtraExplosion(position);
		if(longPressHit != null)
		{
			longPressHit();
		}
	}

	private void ExplosionDetectionDone(TriggersAreaDetection sender)
	{
		foreach(Hittable hittable in sender.Detect())
		{
			hittable.Hit(_explosionDamage);
			ExtraHitInExplosion(hittable);
		}
		// The trigger is stopped and returned to its pool only after every detected Hittable has
		// been hit.
		sender.StopTrigger();
		_explosionDetectionPool.DisposeInstance(sender.gameObject);
	}

	private static void PlayNoAmmoFeedback(Vector3 position)
	{
		GameObject noAmmo = NoShootFeedback.Instance.GetNoAmmoInstance();
		if(noAmmo != null)
		{
			noAmmo.transform.position = position;
			// The feedback object disposes itself into its own pool once its effect ends.
			noAmmo.GetComponent<SimpleFx>().StartFx((GameObject fx) => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose());
		}
	}
}
