/*
 * A leaderboard read that UserGameCenter keeps waiting while the driver still serves the previous
 * one.
 */
using System;

namespace Valbezo
{
	public class RankingReaderData
	{
		public string leaderboardName;
		public RankingReaderFilter filter;
		public int maxResults;
		public Action<EUserGameCenterResult, RankingReaderPage> completionCallback;
	}
}
