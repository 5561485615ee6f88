/*
 * Identifiers for twelve achievements and three leaderboards: campaign easy, campaign hard and
 * survival. Each value equals its declaration position, starting at 0.
 */
using ValbezoFramework;

namespace Valbezo{
    public enum EAchievementsBFF
	{
		E_ACHIEVEMENT_01,
		E_ACHIEVEMENT_02,
		E_ACHIEVEMENT_03,
		E_ACHIEVEMENT_04,
		E_ACHIEVEMENT_05,
		E_ACHIEVEMENT_06,
		E_ACHIEVEMENT_07,
		E_ACHIEVEMENT_08,
		E_ACHIEVEMENT_09,
		E_ACHIEVEMENT_10,
		E_ACHIEVEMENT_11,
		E_ACHIEVEMENT_12,
	}
  
    public enum ELeaderboardsBFF
	{
		E_LEADERBOARD_CAMPAIGN_EASY,
		E_LEADERBOARD_CAMPAIGN_HARD,
		E_LEADERBOARD_SURVIVAL,
	}	
}
