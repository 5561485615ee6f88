/*
 * A game-centre driver that can unlock achievements, given the driver's own achievement id.
 */
namespace Valbezo
{
	public interface IUserAchievementWriter
	{
		EUserGameCenterResult UnlockAchievement(string achievementId);
	}
}
