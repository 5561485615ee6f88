/*
 * Tap weapons (rifle, shotgun): a tap fires one bullet from the bunker at what is under the
 * finger, an enemy (the bullet follows it) or the ground. Nothing is fired out of range (the
 * range ring blinks), through an obstacle (no-visibility feedback) or with an empty magazine
 * (no-ammo feedback). A bullet that reaches a live enemy hits it with _damage. Piercing bullets
 * come from their own pool. Subclasses add to Start, to each shot and to each bullet's arrival.
 */
using UnityEngine;

public abstract class WeaponTapProjectile : AbstractWeapon
{
	[SerializeField]
	protected SimpleMagazineController _magazine = new SimpleMagazineController();
	[SerializeField]
	protected DamageProperties _damage = new DamageProperties();
	[SerializeField]
	protected RangeProperties _range = new RangeProperties();
	[SerializeField]
	protected Pool _bulletPool = new Pool();
	[SerializeField]
	protected Pool _piercingBulletPool = new Pool();

	protected bool _piercing = false;

	private bool _inputsEnabled = false;
	private bool _registeredOnExitSceneExtra = false;

	public override AbstractMagazine Magazine
	{
		get { return _magazine; }
	}

	protected abstract void ExtraStart();

	protected abstract void ExtraShoot(Vector3 start, Vector3 end, Hittable hittable);

	protected abstract void ExtraBulletHasHit(GameObject sender, Transform target);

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
		_bulletPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_piercingBulletPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

		ExtraStart();
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitSceneExtra = true;
	}

	private void OnStartExitScene()
	{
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
			inputController.weaponTapEvents.tap += Shoot;
			_inputsEnabled = true;
		}
		else if(!enable && _inputsEnabled && inputController != null)
		{
			inputController.weaponTapEvents.tap -= Shoot;
			_inputsEnabled = false;
		}
	}

	private void Shoot()
	{
		InGameCursor cursor = InGameCursor.Instance;
		Hittable target = cursor.IsOnHittable ? cursor.ClosestHittable : null;
		if(target == null && !cursor.IsOnGround)
		{
			return;
		}
		Vector3 start = Bunker.Instance.GetStartPoint();
		Vector3 end = target != null ? cursor.PositionOnClosestHittable : cursor.PositionOnClosestGround;

		if(_range.IsOutOfSqrRange((end - start).sqrMagnitude))
		{
			RangeFeedback rangeFeedback = RangeFeedback.GetInstance(_range.eRange);
			if(rangeFeedback != null)
			{
				rangeFeedback.BlinkFeedback();
			}
			return;
		}
		if(RifleBulletRaycast.IsTargetOccluded(start, end))
		{
			PlayNoShootFeedback(NoShootFeedback.Instance.GetNoVisibiltyInstance(), end);
			return;
		}
		if(_magazine.magazineProperties.Empty)
		{
			PlayNoShootFeedback(NoShootFeedback.Instance.GetNoAmmoInstance(), end);
			return;
		}
		if(!_magazine.UseABullet())
		{
			// Still in the cooldown between two shells.
			return;
		}

		Pool pool = _piercing ? _piercingBulletPool : _bulletPool;
		GameObject bullet = pool.GetInstance();
		if(bullet != null)
		{
			PowerProjectileDirectionnal projectile = bullet.GetComponent<PowerProjectileDirectionnal>();
			projectile.SetSource(start);
			if(target != null)
			{
				projectile.SetTarget(target.transform);
			}
			else
			{
				projectile.SetTarget(end);
			}
			projectile.StartFx((GameObject usedBullet) => pool.DisposeInstance(usedBullet), BulletHasHit);
		}
		ExtraShoot(start, end, target);
	}

	/// <summary>
	/// Arrival of a bullet: the enemy it was fired at, if still alive, takes the damage.
	/// </summary>
	protected void BulletHasHit(GameObject sender)
	{
		Transform target = sender.GetComponent<PowerProjectileDirectionnal>().Target;
		Hittable hittable = target != null ? target.GetComponent<Hittable>() : null;
		if(hittable != null && hittable.IsAlive)
		{
			hittable.Hit(_damage);
		}
		ExtraBulletHasHit(sender, target);
	}

	private static void PlayNoShootFeedback(GameObject feedback, Vector3 position)
	{
		if(feedback != null)
		{
			feedback.transform.position = position;
			feedback.GetComponent<SimpleFx>().StartFx((GameObject fx) => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose());
		}
	}
}
