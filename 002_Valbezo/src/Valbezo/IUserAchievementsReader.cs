/*
 * A game-centre driver that can read back the achievements unlocked on its service;
 * IsAchievementUnlocked answers from the last read.
 */
using System;

namespace Valbezo
{
	public interface IUserAchievementsReader
	{
		void ReadAchievements(Action<EUserGameCenterResult> completionCallback);

		bool IsAchievementUnlocked(string achievementId);
	}
}
