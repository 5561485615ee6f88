/*
 * The rifle, a tap weapon: one bullet per tap at what is under the finger. Upgrades: more damage,
 * a longer range, piercing bullets, and fragmentation (a bullet that reaches its enemy also hits
 * the other enemies within _fragmentationRadius with _fragmentationDamage).
 */
using UnityEngine;

public class WeaponSimpleRifle : WeaponTapProjectile
{
	[SerializeField]
	private DamageProperties _upgradedDamage = new DamageProperties();
	[SerializeField]
	private RangeProperties _upgradedRange = new RangeProperties();
	[SerializeField]
	private DamageProperties _fragmentationDamage = new DamageProperties();
	[SerializeField]
	private float _fragmentationRadius = 5.0f;
	[SerializeField]
	private Pool _fragmentationDetectionPool = new Pool();

	private bool _fragmentation = false;

	public override AbstractWeapon.EWeapon Type
	{
		get { return AbstractWeapon.EWeapon.E_SIMPLERIFLE; }
	}

	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case EUpgradeType.E_DAMAGE_IMPROVED:
			_damage = _upgradedDamage;
			break;
		case EUpgradeType.E_RANGE_IMPROVED:
			_range = _upgradedRange;
			break;
		case EUpgradeType.E_PIERCING_BULLETS:
			_damage.ammoType = AmmoType.E_PIERCING;
			_piercing = true;
			break;
		case EUpgradeType.E_FRAGMENTATION_BULLET:
			_fragmentation = true;
			break;
		default:
			ValbezoDebug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
			break;
		}
	}

	protected override void ExtraStart()
	{
		_fragmentationDetectionPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
	}

	protected override void ExtraShoot(Vector3 start, Vector3 end, Hittable hittable)
	{
	}

	protected override void ExtraBulletHasHit(GameObject sender, Transform target)
	{
		if(!_fragmentation || target == null)
		{
			return;
		}
		TriggersAreaDetection detector = HitInArea(_fragmentationDetectionPool, sender.transform.position, _fragmentationDamage);
		if(detector != null)
		{
			detector.GetComponent<SphereCollider>().radius = _fragmentationRadius;
			detector.AddRejected(target.GetComponent<Hittable>());
		}
	}
}
