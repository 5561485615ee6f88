/*
 * A game-centre driver that can open its service's own leaderboard screens: all of them, or one by
 * its driver id.
 */
namespace Valbezo
{
	public interface IUserLeaderboardsExternalUI
	{
		void ShowAllLeaderboardsUI(string defaultLeaderboardId);

		void ShowLeaderboardsUI(string leaderboardId);
	}
}
