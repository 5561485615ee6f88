/*
 * Hit points of something that can be damaged (enemies, props, the bunker and its shield) and
 * the armour that weighs each kind of ammunition. The hit points stay between zero and their maximum.
 */
using UnityEngine;

[System.Serializable]
public class HittableProperties
{
	[SerializeField]
	private int _hitPoint = 100;
	public int maxHitPoint = 100;
	public HittableArmorType armorType = HittableArmorType.E_ARMOR;

	public int hitPoint
	{
		get { return _hitPoint; }
		set { _hitPoint = Mathf.Clamp(value, 0, maxHitPoint); }
	}

	public float HitPointRatio
	{
		get { return maxHitPoint > 0 ? Mathf.Clamp01((float)_hitPoint / maxHitPoint) : 0.0f; }
	}

	public void ResetHitPoint()
	{
		_hitPoint = maxHitPoint;
	}
}
