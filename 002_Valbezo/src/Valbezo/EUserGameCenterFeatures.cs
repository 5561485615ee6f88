/*
 * What a game-centre driver can do (UserGameCenter.HasFeature).
 */
namespace Valbezo
{
	public enum EUserGameCenterFeatures
	{
		GameCenter,
		AchievementsWriter,
		LeaderboardsWriter,
		LeaderboardsReader,
		AchievementsReader,
		LeaderboardsSystemUI,
		AchievementsSystemUI,
		GameCenterSystemUI,
		LeaderboardsReaderGetMore,

		/// <summary>
		/// The service has one leaderboard for all modes; no driver here has it.
		/// </summary>
		Unified_Leaderboards,

		// The game's names for the service's own achievements / leaderboards screens.
		ACHIEVEMENTS_UI = AchievementsSystemUI,
		Multiple_Achievements = AchievementsSystemUI,
		LEADERBOARDS_UI = LeaderboardsSystemUI,
		Multiple_Leaderboards = LeaderboardsSystemUI
	}
}
