/*
 * When the screen is switched to, hides both banners and shows each achievement cell's unlocked or
 * locked sprite. It walks a 4 by 3 grid of rows and cells and asks UserGameCenter whether the
 * matching achievement is unlocked.
 */
using ValbezoDispatcher;
using UnityEngine;

public class AchievementsScreenBFF : MonoBehaviour 
{
	[SerializeField]
	private UIGrid _UIGrid;

	void onSwitchMiddle()
	{
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
		var numberOfLines = 4;
		var numberOfAchievementsPerLine = 3;
		
		for (int i = 0; i < numberOfLines; i++)
		{
			var line = _UIGrid.transform.GetChild(i).gameObject;
			
			for (int j = 0; j < numberOfAchievementsPerLine; j++)
			{
				var achievement = line.transform.GetChild(j);
				
				var unlocked = achievement.Find ("Sprite_AchievementUnlocked").gameObject;
				var locked = achievement.Find ("SlicedSprite_AchievementLocked").gameObject;

				// Cells map to EAchievementsBFF in row order: row 1, cell 2 gives 1*3+2 = 5, and
				// that enum value's name is the key checked.
				var achievementIndex = i * 3 + j;
				var achievementName = ((Valbezo.EAchievementsBFF)achievementIndex).ToString();

				var isAchievementUnlocked = Valbezo.UserGameCenter.Instance.IsAchievementUnlocked(achievementName);
				unlocked.SetActive(isAchievementUnlocked);
				locked.SetActive(!isAchievementUnlocked);
			}
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
