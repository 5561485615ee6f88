/*
 * Builds one fixed page of leaderboard rows from an in-memory fake ranking, for use where no real
 * ranking service answers. The constructor turns each fake user into a RankingRow and keeps either
 * every user (world filters) or only friend, self and unknown-type users (friend filters). It then
 * picks a start offset into that list, so that "around me" filters place the local player near the
 * middle of the page. GetRow and PageSize read through that offset. The span filter is ignored,
 * and ReadMore always reports the feature as unsupported.
 */
namespace Valbezo
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	public class DebugRankingReaderPage : RankingReaderPage
	{
		UserGameCenterFakeRankings			_ranking;
		RankingReaderFilter					_rankingFilter;
		int									_desiredPageSize;

		/// <summary>
		/// Rows left after the population filter, in the same order as the fake leaderboard.
		/// </summary>
		List<RankingRow> _filteredRanking = new List<RankingRow>();
		/// <summary>
		/// Index in _filteredRanking of the row shown at page index 0.
		/// </summary>
		int _offsetInRanking;

		public DebugRankingReaderPage(UserGameCenterFakeRankings ranking, RankingReaderFilter rankingFilter, int desiredPageSize)
		{
			_ranking = ranking;
			_rankingFilter = rankingFilter;
			_desiredPageSize = desiredPageSize;

			if (rankingFilter.Span != ERankingReaderSpanFilter.All)
			{
				ValbezoDebug.LogError("[UserGameCenterDebug] RankingFilter.Span is not All, feature not supported, should not be here. Assuming All.");
			}

			if (rankingFilter.Population == ERankingReaderPopulationFilter.WorldTop || rankingFilter.Population == ERankingReaderPopulationFilter.WorldAroundMe || rankingFilter.Population == ERankingReaderPopulationFilter.Unknown)
			{
				uint tempRank = 0;
				foreach (UserGameCenterFakeRankings.User user in ranking.LeaderboardScores)
				{
					RankingRow row = new RankingRow();
					row.rank						= tempRank + 1;
					row.rating						= ""+user.score;
					row.userLinkType				= user.type;
					row.username					= user.name;

					_filteredRanking.Add(row);

					tempRank++;
				}
			}
			else if (rankingFilter.Population == ERankingReaderPopulationFilter.FriendsTop || rankingFilter.Population == ERankingReaderPopulationFilter.FriendsAroundMe)
			{
				// The rank counter advances for every user, including skipped ones, so friend rows
				// keep their global rank. For example, with users Other, Friend, Me, the kept rows
				// get ranks 2 and 3.
				uint tempRank = 0;
				foreach (UserGameCenterFakeRankings.User user in ranking.LeaderboardScores)
				{
					if (user.type == EUserLinkType.Friend || user.type == EUserLinkType.Me || user.type == EUserLinkType.Unknown)
					{
						RankingRow row = new RankingRow();
						row.rank						= tempRank + 1;
						row.rating						= ""+user.score;
						row.userLinkType				= user.type;
						row.username					= user.name;

						_filteredRanking.Add(row);
					}

					tempRank++;
				}
			}
			else
			{
				ValbezoDebug.LogError("[UserGameCenterDebug] Unknown population filter " + rankingFilter.Population);
			}

			if (rankingFilter.Population == ERankingReaderPopulationFilter.Unknown || rankingFilter.Population == ERankingReaderPopulationFilter.WorldAroundMe || rankingFilter.Population == ERankingReaderPopulationFilter.FriendsAroundMe)
			{
				int selfPosition = _filteredRanking.FindIndex( (RankingRow row) => { return row.userLinkType == EUserLinkType.Me; } );

				if (selfPosition >= 0)
				{
					// This centers the page on self but clamps it to the list bounds. With 10
					// rows, page size 4 and self at index 8: min(8-2, 10-4)=6, so rows 6 to 9 are
					// shown. With self at index 1: min(-1, 6)=-1, which becomes 0.
					_offsetInRanking = Mathf.Max(Mathf.Min(selfPosition - _desiredPageSize / 2, _filteredRanking.Count - _desiredPageSize), 0);
				}
				else
				{
					// With no self row, the last page is shown. If there are fewer rows than the
					// page size, the offset is 0.
					_offsetInRanking = Mathf.Max(_filteredRanking.Count - _desiredPageSize, 0);
				}
			}
			else
			{
				_offsetInRanking = 0;
			}	
		}

		#region RankingReaderPage implementation
		public bool GetRow(int index, out RankingRow rowData)
		{
			int requestedPosition = index + _offsetInRanking;
			// An index at or past the desired page size is rejected even when more filtered rows
			// exist after it.
			if (requestedPosition < 0 || index >= _desiredPageSize || requestedPosition >= _filteredRanking.Count)
			{
				rowData = null;
				return false;
			}
			else
			{
				rowData = _filteredRanking[requestedPosition];
				return true;
			}
		}

		public void ReadMore(int maxResults, ERankingReaderDirection direction, Action<EUserGameCenterResult, RankingReaderPage> completionCallback)
		{
			completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported, this);
		}

		public int PageSize
		{
			get
			{
				// This can be smaller than the desired size near the end of the list. Because the
				// offset is clamped, it is never negative.
				return Mathf.Min(_desiredPageSize, _filteredRanking.Count - _offsetInRanking);
			}
		}

		public int LeaderboardTotalSize
		{
			get
			{
				// This counts every fake user, whatever population filter was used.
				return _ranking.LeaderboardScores.Count;
			}
		}
		#endregion
	}
}
