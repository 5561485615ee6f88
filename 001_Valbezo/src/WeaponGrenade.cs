/*
 * The grenade, a long-press weapon: the held shot is tossed in an arc and explodes where the finger
 * was lifted. Upgrades: a wider explosion, more grenades, a shorter charge, and extra projectiles:
 * each toss scatters _extraProjectiles more explosions around the first, _extraProjectilesSpread
 * away from it.
 */
using UnityEngine;

public class WeaponGrenade : WeaponParabolicExplosive
{
	[SerializeField]
	private int _upgradedMaxShells = 8;
	[SerializeField]
	private float _upgradedLoadingDuration = 0.5f;
	[SerializeField]
	private int _extraProjectiles = 2;
	[SerializeField]
	private float _extraProjectilesSpread = 8.0f;

	private bool _tripleToss = false;
	private bool _explodingExtra = false;

	public override AbstractWeapon.EWeapon Type
	{
		get { return AbstractWeapon.EWeapon.E_GRENADE; }
	}

	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case EUpgradeType.E_EXPLOSION_SIZE_IMPROVED:
			UpgradeExplosionSize();
			break;
		case EUpgradeType.E_AMMO_IMPROVED:
			_magazine.magazineProperties.maxShells = _upgradedMaxShells;
			break;
		case EUpgradeType.E_CHARGETIME_REDUCED:
			LoadingTime = _upgradedLoadingDuration;
			break;
		case EUpgradeType.E_EXTRA_PROJECTILES:
			_tripleToss = true;
			break;
		default:
			ValbezoDebug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
			break;
		}
	}

	protected override void ExtraExplosion(Vector3 position)
	{
		if(!_tripleToss || _explodingExtra)
		{
			return;
		}
		_explodingExtra = true;
		for(int i = 0; i < _extraProjectiles; ++i)
		{
			float angle = (Random.Range(0.0f, 1.0f) + i) * 2.0f * Mathf.PI / _extraProjectiles;
			Explosion(position + new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle)) * _extraProjectilesSpread);
		}
		_explodingExtra = false;
	}
}
