/*
 * The widgets of one weapon slot of the in-mission HUD, set in the inspector of
 * HUDInGameBFFControl (one per weapon). The HUD writes the ammo count ("x3"), fills the loading
 * bar with the magazine's ratio or cooldown, switches the active/inactive weapon icon when the
 * magazine is empty or loading, and disables every widget of the slots whose weapon is not equipped.
 */
using UnityEngine;

[System.Serializable]
public class WeaponHUD
{
	public UISprite SlotSprite;					// ammo slot background (five or ten slots)
	public UILabel AmmoCount;					// "x" + shells left
	public UISprite AmmoSprite;					// infinite ammo icon (rifle)
	public UISprite WeaponActive;				// weapon icon when it can shoot
	public UISprite WeaponInactive;				// weapon icon when empty or loading
	public UISprite WeaponLoadingBar;			// fillAmount = shells / max shells, or cooldown progress
	public UISprite WeaponLoadingBarBackground;
}
