/*
 * Which players a leaderboard page lists. The name is sent as text to the Google Play plugin.
 */
namespace Valbezo
{
	public enum ERankingReaderPopulationFilter
	{
		Unknown,
		WorldTop,
		WorldAroundMe,
		FriendsTop,
		FriendsAroundMe,

		/// <summary>
		/// The game's friends leaderboard (LeaderboardsScreen): the friends around the player,
		/// the friends filter every driver supports.
		/// </summary>
		E_FRIENDS = FriendsAroundMe
	}
}
