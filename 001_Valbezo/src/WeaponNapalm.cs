/*
 * The napalm strike, a two-finger slide weapon: where each bomb has exploded, a fire burns for
 * _fireDuration seconds and hits what stands within _fireRadius every _fireTickInterval seconds.
 * Upgrades: a wider trail, more bombs, a longer fire, a fire that hurts more.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leaves a burning fire where each bomb of the trail strike exploded. The base class calls
/// ExtraExplosionHasEnded once a bomb's explosion effect is over, or at once when no effect
/// instance was available. A FireEffect is then made at that spot with the current duration and
/// tick interval and kept in _activeFires, which ExtraUpdate advances on every unpaused frame. Each
/// tick of a fire comes back to FireTick, which starts a detection through HitInArea at the fire's
/// position with _fireDamage and widens its sphere to _fireRadius.
/// </summary>
public class WeaponNapalm : WeaponTrailDrop
{
	[SerializeField]
	private DamageProperties _fireDamage = new DamageProperties();
	[SerializeField]
	private float _fireRadius = 8.0f;
	[SerializeField]
	private float _fireDuration = 5.0f;
	[SerializeField]
	private float _fireTickInterval = 1.0f;
	[SerializeField]
	private Pool _firePool = new Pool();
	[SerializeField]
	private Pool _fireDetectionPool = new Pool();

	[SerializeField]
	private float _upgradedBulletRandomLateralSpacing = 10.0f;
	[SerializeField]
	private int _upgradedMaxShells = 10;
	[SerializeField]
	private float _upgradedFireDuration = 10.0f;
	[SerializeField]
	private DamageProperties _upgradedFireDamage = new DamageProperties();

	/// <summary>
	/// Fires still burning. A fire leaves the list on the frame its Update returns true.
	/// </summary>
	private List<FireEffect> _activeFires = new List<FireEffect>();

	public override AbstractWeapon.EWeapon Type
	{
		get { return AbstractWeapon.EWeapon.E_NAPALM; }
	}

	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case EUpgradeType.E_TRAIL_WIDTH_IMPROVED:
			_bulletRandomLateralSpacing = _upgradedBulletRandomLateralSpacing;
			break;
		case EUpgradeType.E_AMMO_IMPROVED:
			_magazine.magazineProperties.maxShells = _upgradedMaxShells;
			break;
		case EUpgradeType.E_SLOW_BURN:
			// Only fires made afterwards burn longer, because each FireEffect received the
			// duration as a float when it was made.
			_fireDuration = _upgradedFireDuration;
			break;
		case EUpgradeType.E_STICKY_FIRE:
			_fireDamage = _upgradedFireDamage;
			break;
		default:
			ValbezoDebug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
			break;
		}
	}

	protected override void ExtraStart()
	{
		_firePool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_fireDetectionPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
	}

	protected override void ExtraUpdate()
	{
		// Runs from the base Update, which skips paused frames, so fires do not progress during a
		// pause.
		_activeFires.RemoveAll((FireEffect fire) => fire.Update());
	}

	protected override void ExtraExplosionHasEnded(Vector3 position)
	{
		GameObject fireObject = _firePool.GetInstance();
		// When the pool is exhausted the fire is still recorded, with a null effect.
		_activeFires.Add(new FireEffect(fireObject != null ? fireObject.GetComponent<SimpleFx>() : null, _firePool, position, _fireDuration, _fireTickInterval, FireTick));
	}

	private void FireTick(FireEffect fire)
	{
		TriggersAreaDetection detection = HitInArea(_fireDetectionPool, fire.position, _fireDamage);
		if(detection != null)
		{
			// The detection pool's objects are given no radius when the pool creates them, so it
			// is set here on each tick.
			detection.GetComponent<SphereCollider>().radius = _fireRadius;
		}
	}
}
