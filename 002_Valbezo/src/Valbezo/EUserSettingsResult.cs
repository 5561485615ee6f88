/*
 * Outcome of saving, loading or cleaning the player's settings, locally or in the cloud.
 */
namespace Valbezo
{
	public enum EUserSettingsResult
	{
		Success,

		/// <summary>
		/// The cloud save and the local one differ: the answer carries the distant save and a
		/// token for ResolveConflict.
		/// </summary>
		Conflicting,
		FeatureUnavailable,
		NotConnected,
		UnknowError,

		// The game's name for Success.
		Ok = Success
	}
}
