/*
 * The game's achievement and leaderboard names, handed to UserGameCenter.Initialize; each name maps
 * to a driver id through the build config variables valbezo.game.achievements.<name> /
 * valbezo.game.leaderboards.<name>.
 */
namespace Valbezo
{
	public interface IUserGameCenterConfig
	{
		string[] Achievements
		{
			get;
		}

		string[] Leaderboards
		{
			get;
		}
	}
}
