/*
 * One row of a leaderboard page, filled by the driver's RankingReaderPage.
 */
namespace Valbezo
{
	public class RankingRow
	{
		public uint rank;
		public string displayRank;
		public string rating;
		public string username;
		public string imageUri;
		public EUserLinkType userLinkType;
	}
}
