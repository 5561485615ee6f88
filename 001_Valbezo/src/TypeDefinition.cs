/*
 * Shared enums for screen transition direction, ammunition kind and target armour class.
 */
using UnityEngine;

public enum ETransitionType
{
	None,
	
	FromTop, 
	FromBottom, 
	FromRight, 
	FromLeft
}

public enum AmmoType
{
    E_BULLET,
    E_PIERCING,
    E_EXPLOSIVE,
    E_INCENDIARY,
    E_BROKEN_BUILDING,
}

public enum HittableArmorType
{
	E_ARMOR,
	E_INFANTRY,
    E_WOODEN,
	E_STRUCTURE,
}
