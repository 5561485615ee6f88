/*
 * Shows a weapon's upgrade level as up to four filled star sprites, which Init finds by child name
 * and must cache before SetWeaponLevel is called.
 */
using UnityEngine;

public class WeaponItemStarButtonBFF : MonoBehaviour
{
	private UISprite[] _starUpgradeArray;
	private UISprite[] _emptyStarUpgradeArray;
	
	public void Init()
	{
		_starUpgradeArray = new UISprite[4];
		_emptyStarUpgradeArray = new UISprite[4];
		UISprite[] spriteArray = GetComponentsInChildren<UISprite>();
		for (int i = 0; i < spriteArray.Length; ++i)
		{
			if (spriteArray[i].name.Equals("Sprite_Weapon1"))
			{
				_starUpgradeArray[0] = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_Weapon2"))
			{
				_starUpgradeArray[1] = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_Weapon3"))
			{
				_starUpgradeArray[2] = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_Weapon4"))
			{
				_starUpgradeArray[3] = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_EmptyStar1"))
			{
				_emptyStarUpgradeArray[0] = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_EmptyStar2"))
			{
				_emptyStarUpgradeArray[1] = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_EmptyStar3"))
			{
				_emptyStarUpgradeArray[2] = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_EmptyStar4"))
			{
				_emptyStarUpgradeArray[3] = spriteArray[i];
			}
		}
	}
	
	public void SetWeaponLevel(int level)
	{
		// Enables stars 0 to level - 1 and disables the rest; for level 2, stars 0 and 1 show and
		// stars 2 and 3 hide, and level 0 hides all four.
		for (int i = 0; i < level && i < _starUpgradeArray.Length; ++i)
		{
			_starUpgradeArray[i].enabled = true;
		}
		
		// With level 4 or more this loop does nothing, so every star stays shown.
		for (int i = level; i < _starUpgradeArray.Length; ++i)
		{
			_starUpgradeArray[i].enabled = false;
		}
	}
}
