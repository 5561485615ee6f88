/*
 * The machine gun, a two-finger long-press zone weapon: each shell it fires at the held zone hits
 * one live enemy picked at random among those in the detection radius. Upgrades: piercing bullets,
 * auto fire (fire control), a shorter time between two shells, explosive bullets.
 */
using UnityEngine;

public class WeaponMachineGun : WeaponSlideZone
{
	[SerializeField]
	private float _upgradedCooldownBetweenTwoShells = 0.1f;
	[SerializeField]
	private DamageProperties _upgradedExplosiveDamage = new DamageProperties();
	[SerializeField]
	private Pool _zoneDetectionPool = new Pool();

	public override AbstractWeapon.EWeapon Type
	{
		get { return AbstractWeapon.EWeapon.E_MACHINEGUN; }
	}

	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case EUpgradeType.E_PIERCING_BULLETS:
			_damage.ammoType = AmmoType.E_PIERCING;
			break;
		case EUpgradeType.E_AUTO_FIRE:
			hasUpdgradeFireControl = true;
			break;
		case EUpgradeType.E_SHOT_DENSITY_IMPROVED:
			_magazine.CooldownBetweenTwoShells = _upgradedCooldownBetweenTwoShells;
			_magazine.ResetShellForUpgrade();
			break;
		case EUpgradeType.E_EXPLOSIVE_BULLETS:
			_damage = _upgradedExplosiveDamage;
			break;
		default:
			ValbezoDebug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
			break;
		}
	}

	protected override void ExtraStart()
	{
		StartZoneDetectionPool(_zoneDetectionPool);
	}

	protected override void ProcessShooting(Vector3 target)
	{
		HitInArea(_zoneDetectionPool, target, _damage, true);
	}

	protected override void ExtraUpdate(Vector3 target)
	{
	}

	protected override void ExtraPowerEnd()
	{
	}

	protected override void ExtraLoadingOver()
	{
	}
}
