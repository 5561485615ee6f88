/*
 * A game-centre driver that can open its service's own achievements screen.
 */
namespace Valbezo
{
	public interface IUserAchievementsExternalUI
	{
		void ShowAchievementsUI();
	}
}
