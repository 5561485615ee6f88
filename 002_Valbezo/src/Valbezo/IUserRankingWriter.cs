/*
 * A game-centre driver that can submit a score to one of its leaderboards.
 */
using System;

namespace Valbezo
{
	public interface IUserRankingWriter
	{
		void SubmitRanking(string leaderboardId, long score, ERankingAggregation rankingAggregation, Action<EUserGameCenterResult> completionCallback);
	}
}
