/*
 * Mortar form of the parabolic explosive weapon with its own upgrades, including an
 * explosive-bullets mode that adds an effect and extra damage to each explosion.
 */
using UnityEngine;

public class WeaponMortar : WeaponParabolicExplosive
{

    [SerializeField] private float _upgradedReloadTime = 0.1f;
    [SerializeField] private float _upgradedFlyDuration = 0.5f;
    [SerializeField] private DamageProperties _upgradeExplosiveDamage = new DamageProperties();
    [SerializeField] private Pool _explosiveDamageAdditionalFx = new Pool();
    private bool _explosive = false;

    public override AbstractWeapon.EWeapon Type
    {
        get
        {
            return AbstractWeapon.EWeapon.E_MORTAR;
        }
    }
    /// <summary>
    /// The reload upgrade also resets the magazine through ResetForUpgrade; the fly duration goes
    /// through ProjectileFlyingTime; explosive bullets only set the flag read by the two hooks
    /// below.
    /// </summary>
    public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
    {
        if (eUpgrade == AbstractWeapon.EUpgradeType.E_RELOAD_TIME_REDUCED)
        {
            _magazine.ReloadTime = _upgradedReloadTime;
            _magazine.ResetForUpgrade();
        }
        else if (eUpgrade == AbstractWeapon.EUpgradeType.E_EXPLOSION_SIZE_IMPROVED)
        {
            UpgradeExplosionSize();
        }
        else if (eUpgrade == AbstractWeapon.EUpgradeType.E_FLY_DURATION_REDUCED)
        {
            ProjectileFlyingTime = _upgradedFlyDuration;
        }
        else if (eUpgrade == AbstractWeapon.EUpgradeType.E_EXPLOSIVE_BULLETS)
        {
            _explosive = true;
        }
        else
        {
            ValbezoDebug.LogError("This weapon ( " + Type + " ) does not support " + eUpgrade);
        }
    }

    protected override void ExtraStart()
    {
        _explosiveDamageAdditionalFx.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }

    /// <summary>
    /// Only with explosive bullets: plays one extra pooled effect at the explosion and returns it
    /// when done; an empty pool skips it.
    /// </summary>
    protected override void ExtraExplosion(Vector3 position)
    {
        if (_explosive)
        {
            GameObject explosiveFxGo = _explosiveDamageAdditionalFx.GetInstance();
            if (explosiveFxGo != null)
            {
                explosiveFxGo.transform.position = position;
                explosiveFxGo.GetComponent<SimpleFx>().StartFx((sender) => { _explosiveDamageAdditionalFx.DisposeInstance(sender); });
            }
        }
    }

    /// <summary>
    /// Once explosive bullets are on, each target caught in an explosion also takes the upgrade
    /// damage.
    /// </summary>
    protected override void ExtraHitInExplosion(Hittable h)
    {
        if (_explosive)
        {
            h.Hit(_upgradeExplosiveDamage);
        }
    }
}
