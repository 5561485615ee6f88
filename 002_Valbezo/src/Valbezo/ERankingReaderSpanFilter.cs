/*
 * Over which time span a leaderboard page ranks the scores. The name is sent as text to the Google
 * Play plugin.
 */
namespace Valbezo
{
	public enum ERankingReaderSpanFilter
	{
		All,
		Day,
		Month
	}
}
