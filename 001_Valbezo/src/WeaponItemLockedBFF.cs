/*
 * Fills in the locked overlay of a weapon card with the rank needed to unlock the weapon and how
 * many ranks the player still lacks. Init caches two labels by child name; SetShopItem reads the
 * item's player-level dependency and writes both labels.
 */
using UnityEngine;
using Valbezo;
using System.Linq;

public class WeaponItemLockedBFF : MonoBehaviour
{
	private UILabel _rankLabel;
	private UILabel _remainingRankNumberLabel;
	
	public void Init()
	{
		UILabel[] labelArray = GetComponentsInChildren<UILabel>();
		for (int i = 0; i < labelArray.Length; ++i)
		{
			if (labelArray[i].name.Equals("Label_Rank"))
			{
				_rankLabel = labelArray[i];
			}
			else if (labelArray[i].name.Equals("Label_RemainingRankNumber"))
			{
				_remainingRankNumberLabel = labelArray[i];
			}
		}
	}
	
	public void SetShopItem(Valbezo.GameItem weaponShopItem)
	{
		// These two item names leave the labels untouched.
		if (weaponShopItem.Name.Equals("PowerFlamethrower") || weaponShopItem.Name.Equals("PowerMachineGun"))
		{
		}
		else
		{
            // Takes the first dependency whose exact type is GameplayDependency and whose save key
            // is the player level; an item without one leaves this null, so such a dependency is
            // required here.
            Valbezo.GameplayDependency playerLevelDependency = weaponShopItem.Dependencies.FirstOrDefault(d => d.GetType() == typeof(Valbezo.GameplayDependency) && ((Valbezo.GameplayDependency)d).SaveKey == "playerLevelIndex") as Valbezo.GameplayDependency;

            int minimumLevelIndex = playerLevelDependency.IntCompareValue;
            if (playerLevelDependency.Operation != Valbezo.GameplayDependency.EOperation.E_OPERATION_INT_GREATER && playerLevelDependency.Operation != Valbezo.GameplayDependency.EOperation.E_OPERATION_INT_GREATER_OR_EQUAL)
            {
                ValbezoDebug.LogError("[WeaponItemLocked] unexpected dependency operation, assuming E_OPERATION_INT_GREATER_OR_EQUAL.");
            }
            // A strict greater-than raises the minimum by one, e.g. greater than 4 becomes level
            // index 5; every other operation is treated as greater-or-equal.
            minimumLevelIndex += (playerLevelDependency.Operation == Valbezo.GameplayDependency.EOperation.E_OPERATION_INT_GREATER) ? 1 : 0;
			
			ScoreManager.LevelInfo info = ScoreManager.GetCurrentLevelInfo();

            _rankLabel.text = ValbezoLocManager.GetLocalisation(StaticGameData.levels[minimumLevelIndex].levelKeyLoc);
            // For example, minimum 5 with current index 3 shows "2".
            _remainingRankNumberLabel.text = (minimumLevelIndex - info.levelIndex).ToString();
		}
	}
}
