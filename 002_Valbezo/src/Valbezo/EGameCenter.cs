/*
 * The game-centre service in use (UserGameCenter.Current).
 */
namespace Valbezo
{
	public enum EGameCenter
	{
		Unknown,
		AmazonGameCircle,
		GoogleGameServices,
		AppleGameCenter,

		// The game's name for Google Play games services.
		GPLAY = GoogleGameServices
	}
}
