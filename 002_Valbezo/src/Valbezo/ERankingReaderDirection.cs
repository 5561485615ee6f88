/*
 * Which way RankingReaderPage.ReadMore continues a leaderboard page. No driver here reads more
 * (ReadMore answers ErrorFeatureNotSupported), and no caller names a direction.
 */
namespace Valbezo
{
	public enum ERankingReaderDirection
	{
	}
}
