/*
 * How a submitted score combines with the one already on the leaderboard.
 */
namespace Valbezo
{
	public enum ERankingAggregation
	{
		/// <summary>
		/// The best (highest) score is kept.
		/// </summary>
		Max
	}
}
