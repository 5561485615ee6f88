/*
 * A game-centre driver that can read pages of a leaderboard, with the population and time-span
 * filters it supports.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public interface IUserRankingReader
	{
		void ReadRankingPage(string leaderboardId, RankingReaderFilter rankingFilter, int maxResults, Action<EUserGameCenterResult, RankingReaderPage> completionCallback);

		/// <summary>
		/// False when a new read destroys the previous one's results: UserGameCenter then queues
		/// the reads and sends them one at a time.
		/// </summary>
		bool RankingReaderCanHandleMultipleRequests
		{
			get;
		}

		List<ERankingReaderPopulationFilter> AvailablePopulationFilter
		{
			get;
		}

		List<ERankingReaderSpanFilter> AvailableSpanFilter
		{
			get;
		}
	}
}
