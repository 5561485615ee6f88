/*
 * Outcome of a game-centre request.
 */
namespace Valbezo
{
	public enum EUserGameCenterResult
	{
		None,
		Success,
		ErrorUnknown,
		ErrorAborted,
		ErrorFeatureNotSupported,
		ErrorNotSignedIn,
		ErrorNoNetworkConnection,
		ErrorInvalidArgs,
		ErrorBusy,
		WarningUsingCachedData,
		ErrorBlacklisted,

		// The game's names for Success.
		E_SUCCESS = Success,
		SUCCESS = Success,
		OK = Success,
		E_AUTHENTICATION_SUCCESS = Success
	}
}
