/*
 * A bomb-trail weapon built on WeaponTrailDrop. It reports E_BOMBTRAIL and applies four upgrade
 * kinds by swapping in serialized upgraded values. ExtraStart prepares the explosion effect pool
 * that the damage upgrade switches to.
 */
using UnityEngine;

public class WeaponBombTrail : WeaponTrailDrop
{
    [SerializeField]
    float _upgradedBulletSpacing = 1.0f;
    [SerializeField]
    DamageProperties _upgradedExplosionDamage = new DamageProperties();
    [SerializeField]
    float _upgradedBulletRandomLateralSpacing = 10.0f;
    [SerializeField]
    float _upgradedMagazineReloadTime = 1.0f;
    [SerializeField]
    Pool _upgradedDamageExplosionFxPool = new Pool();

    override public AbstractWeapon.EWeapon Type
    {
        get { return AbstractWeapon.EWeapon.E_BOMBTRAIL; }
    }

    override protected void ExtraStart()
    {
        // The deactivate function is passed as the per-instance setup, as InitDot does in
        // TrailDecal, so pooled effects start inactive.
        _upgradedDamageExplosionFxPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }

    override public void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
    {
        switch (eUpgrade)
        {
            case AbstractWeapon.EUpgradeType.E_RELOAD_TIME_REDUCED:
                _magazine.ReloadTime = _upgradedMagazineReloadTime;
                break;
            case AbstractWeapon.EUpgradeType.E_TRAIL_WIDTH_IMPROVED:
                _bulletRandomLateralSpacing = _upgradedBulletRandomLateralSpacing;
                break;
            case AbstractWeapon.EUpgradeType.E_DAMAGE_IMPROVED:
                _explosionDamage = _upgradedExplosionDamage;
                // Besides the damage values, explosions switch to the effect pool prepared in
                // ExtraStart.
                ChangeExplosionPool(_upgradedDamageExplosionFxPool);
                break;
            case AbstractWeapon.EUpgradeType.E_SHOT_DENSITY_IMPROVED:
                BulletSpacing = _upgradedBulletSpacing;
                break;
            default:
                // An unsupported upgrade only logs an error and changes nothing.
                ValbezoDebug.LogError("This weapon does not support " + eUpgrade);
                break;
        }
    }
}
