/*
 * Damage dealt by one hit: a random amount between DamageMin and DamageMax and the kind of
 * ammunition, which the target's armour turns into a ratio (StaticGameData).
 */
using UnityEngine;

[System.Serializable]
public class DamageProperties
{
	public AmmoType ammoType = AmmoType.E_BULLET;
	public int DamageMin = 10;
	public int DamageMax = 10;

	// What a collapsing building or path does to whatever stands on it.
	public static DamageProperties buildingDamages = new DamageProperties(AmmoType.E_BROKEN_BUILDING, 100000, 100000);

	public DamageProperties() {}

	public DamageProperties(AmmoType eAmmoType, int damageMin, int damageMax)
	{
		ammoType = eAmmoType;
		DamageMin = damageMin;
		DamageMax = damageMax;
	}

	public int Damage
	{
		get { return Random.Range(DamageMin, Mathf.Max(DamageMin, DamageMax) + 1); }
	}
}
