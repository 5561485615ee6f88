/*
 * Base of everything the player can shoot (enemies, crates, props, targets). Hit weighs the
 * damage by the armour against the ammunition, takes it from the hit points and, when they reach
 * zero, runs the subclass's death and tells the listeners of this object and of every object.
 */
using System;
using UnityEngine;

public abstract class Hittable : MonoBehaviour
{
	public HittableProperties hitPointProperties = new HittableProperties();
	public ScoreProperties scoreProperties = new ScoreProperties();

	public event Action<Hittable> onHittableDiedEvent;
	public static event Action<Hittable> onHittableDiedGlobalEvent;

	public bool IsAlive
	{
		get { return hitPointProperties.hitPoint > 0; }
	}

	public void Hit(DamageProperties damages)
	{
		if (!IsAlive || damages == null)
		{
			return;
		}

		hitPointProperties.hitPoint -= (int)(damages.Damage * DamageRatio(damages));

		SpecificHit(damages);

		if (!IsAlive)
		{
			Die(damages);
		}
	}

	protected void Die(DamageProperties damages)
	{
		SpecificDeath(damages);

		if (onHittableDiedGlobalEvent != null)
		{
			onHittableDiedGlobalEvent(this);
		}
		if (onHittableDiedEvent != null)
		{
			onHittableDiedEvent(this);
		}
	}

	protected virtual float DamageRatio(DamageProperties damages)
	{
		return StaticGameData.damageRatioPerArmorDamageType[(int)hitPointProperties.armorType, (int)damages.ammoType];
	}

	public virtual void SpecificHit(DamageProperties info) { }

	public abstract void SpecificDeath(DamageProperties info);
}
