/*
 * The flamethrower, a two-finger long-press zone weapon: each shell of flame it fires at the held
 * zone hits every live enemy in the detection radius. Upgrades: a faster reload, more fuel, auto
 * fire (fire control), and the firestarter: where the flames hit, a fire burns on the ground for
 * _fireDuration seconds and hits what stands in it every _fireTickInterval seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponFlamethrower : WeaponSlideZone
{
	[SerializeField]
	private float _upgradedReloadTime = 0.1f;
	[SerializeField]
	private int _upgradedMaxShells = 150;
	[SerializeField]
	private DamageProperties _fireDamage = new DamageProperties();
	[SerializeField]
	private float _fireDuration = 3.0f;
	[SerializeField]
	private float _fireTickInterval = 0.5f;
	[SerializeField]
	private Pool _zoneDetectionPool = new Pool();
	[SerializeField]
	private Pool _firePool = new Pool();

	private bool _firestarter = false;
	private List<FireEffect> _activeFires = new List<FireEffect>();

	public override AbstractWeapon.EWeapon Type
	{
		get { return AbstractWeapon.EWeapon.E_FLAMETHROWER; }
	}

	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case EUpgradeType.E_RELOAD_TIME_REDUCED:
			_magazine.ReloadTime = _upgradedReloadTime;
			_magazine.ResetForUpgrade();
			break;
		case EUpgradeType.E_AMMO_IMPROVED:
			_magazine.magazineProperties.maxShells = _upgradedMaxShells;
			break;
		case EUpgradeType.E_AUTO_FIRE:
			hasUpdgradeFireControl = true;
			break;
		case EUpgradeType.E_FIRESTARTER:
			_firestarter = true;
			break;
		default:
			ValbezoDebug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
			break;
		}
	}

	protected override void ExtraStart()
	{
		StartZoneDetectionPool(_zoneDetectionPool);
		_firePool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
	}

	protected override void ProcessShooting(Vector3 target)
	{
		HitInArea(_zoneDetectionPool, target, _damage);
		if(_firestarter && _activeFires.Count == 0)
		{
			GameObject fireObject = _firePool.GetInstance();
			_activeFires.Add(new FireEffect(fireObject != null ? fireObject.GetComponent<SimpleFx>() : null, _firePool, target, _fireDuration, _fireTickInterval,
			                                (FireEffect fire) => HitInArea(_zoneDetectionPool, fire.position, _fireDamage)));
		}
	}

	protected override void ExtraUpdate(Vector3 target)
	{
	}

	private void LateUpdate()
	{
		if(!InGameScene.Paused)
		{
			_activeFires.RemoveAll((FireEffect fire) => fire.Update());
		}
	}

	protected override void ExtraPowerEnd()
	{
	}

	protected override void ExtraLoadingOver()
	{
	}
}
