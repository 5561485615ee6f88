/*
 * The players (Population) and time span (Span) a leaderboard page is read for; the span is All
 * unless given.
 */
namespace Valbezo
{
	public class RankingReaderFilter
	{
		/// <summary>
		/// Players around the local one, world-wide: the population every driver supports.
		/// </summary>
		public RankingReaderFilter()
			: this(ERankingReaderPopulationFilter.WorldAroundMe)
		{
		}

		public RankingReaderFilter(ERankingReaderPopulationFilter population)
		{
			Population = population;
			Span = ERankingReaderSpanFilter.All;
		}

		public ERankingReaderPopulationFilter Population { get; private set; }
		public ERankingReaderSpanFilter Span { get; private set; }
	}
}
