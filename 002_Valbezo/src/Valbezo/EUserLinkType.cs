/*
 * How the player of a leaderboard row relates to the local player.
 */
namespace Valbezo
{
	public enum EUserLinkType
	{
		Unknown,
		Me,
		Friend,
		Other
	}
}
