/*
 * Status code of the Google Play cloud-save plugin, sent as a number
 * (ValbezoDistantSaveCloudAndroidManager casts it).
 */
namespace Valbezo
{
	public enum EDistantUserSettingsGooglePlayResult
	{
		Success = 0,
		FeatureUnavailable = 1,
		NotConnected = 2,
		NoDriver = 3,
		UnknownError = 4
	}
}
