/*
 * One page of leaderboard rows. GetRow returns whether a row was produced and passes it through an
 * out value. ReadMore asks for up to maxResults more rows in a direction, and its callback
 * receives a result and a page.
 */
using System;

namespace Valbezo
{
	public interface RankingReaderPage
	{
		int PageSize
		{
			get;
		}
		
		int LeaderboardTotalSize
		{
			get;
		}
		
		bool GetRow(int index, out RankingRow rowData);
		
		void ReadMore (int maxResults, ERankingReaderDirection direction, Action< EUserGameCenterResult, RankingReaderPage > completionCallback );
	}
}
