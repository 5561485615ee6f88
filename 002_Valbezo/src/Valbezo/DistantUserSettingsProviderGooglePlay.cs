/*
 * Implements IDistantUserSettingsProvider on Android by forwarding saves, loads and conflict
 * resolutions to the GooglePlayGameServicePlugin Java singleton. Each request serializes the
 * UserSettings to JSON, sends it as UTF-8 bytes, and stores the callback in
 * ValbezoDistantSaveCloudAndroidManager._onComplete. The answer comes later through that
 * component's message handlers, not from these methods. The constructor therefore has to run
 * before any result arrives: it creates the persistent receiver, shares the Java instance with it
 * and fills the status mapping table. Without a Java instance every request fails at once with
 * UnknowError.
 */
using UnityEngine;

namespace Valbezo
{
    public class DistantUserSettingsProviderGooglePlay : IDistantUserSettingsProvider
    {
        private AndroidJavaObject _javaInstance;
        private GameObject _gameObject;

        public DistantUserSettingsProviderGooglePlay()
        {
            // The using block disposes only the class handle; the instance returned by the static
            // call is kept in _javaInstance.
            using( AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.googleplaygameservice.GooglePlayGameServicePlugin" ) )
            {
                _javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance" );
            }

            // DontDestroyOnLoad keeps the receiver alive across scene loads, so answers that
            // arrive later still find it.
            _gameObject = new GameObject("ValbezoDistantSaveCloudAndroidManager");
            _gameObject.AddComponent<ValbezoDistantSaveCloudAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);
            ValbezoDistantSaveCloudAndroidManager._driver = this;
            ValbezoDistantSaveCloudAndroidManager._javaInstance = _javaInstance;

            // The table is static, so it is cleared first; otherwise constructing a second
            // provider would add duplicate keys and make Add throw.
            _mapCloudResult.Clear();
            _mapCloudResult.Add(EDistantUserSettingsGooglePlayResult.Success, EUserSettingsResult.Success);
            _mapCloudResult.Add(EDistantUserSettingsGooglePlayResult.FeatureUnavailable, EUserSettingsResult.FeatureUnavailable);
            _mapCloudResult.Add(EDistantUserSettingsGooglePlayResult.NotConnected, EUserSettingsResult.NotConnected);
            // NoDriver is reported to callers as FeatureUnavailable.
            _mapCloudResult.Add(EDistantUserSettingsGooglePlayResult.NoDriver, EUserSettingsResult.FeatureUnavailable);
            _mapCloudResult.Add(EDistantUserSettingsGooglePlayResult.UnknownError, EUserSettingsResult.UnknowError);
        }

        internal static System.Collections.Generic.Dictionary<EDistantUserSettingsGooglePlayResult, EUserSettingsResult> _mapCloudResult = new System.Collections.Generic.Dictionary<EDistantUserSettingsGooglePlayResult, EUserSettingsResult>();

        public void Initialize(System.Action<DistantUserSettingsResult> OnConflictDetectedByDistantSaveProvider)
        {

        }

        public void SaveOnServer(UserSettings saveData, System.Action<DistantUserSettingsResult> onComplete)
        {
            ValbezoDebug.Log("[Save] GooglePlay. Save");

            if (_javaInstance != null)
            {
                // Stored before the Java call, replacing any earlier callback that is still
                // waiting.
                ValbezoDistantSaveCloudAndroidManager._onComplete = onComplete;

                string dataJson = saveData.ToJson();
                _javaInstance.Call( "save", System.Text.Encoding.UTF8.GetBytes(dataJson));
            }
            else if (onComplete != null)
            {
                onComplete(new DistantUserSettingsResult(EUserSettingsResult.UnknowError));
            }
        }

        public void LoadFromServer(System.Action<DistantUserSettingsResult> onComplete)
        {
            ValbezoDebug.Log("[Save] GooglePlay. GetDistantSave");

            if (_javaInstance != null)
            {
                ValbezoDistantSaveCloudAndroidManager._onComplete = onComplete;

                _javaInstance.Call("getDistantSave");
            }
            else if (onComplete != null)
            {
                onComplete(new DistantUserSettingsResult(EUserSettingsResult.UnknowError));
            }
        }

        public void ResolveConflict(UserSettings resolvedSave, string conflictToken, System.Action<DistantUserSettingsResult> onComplete)
        {
            ValbezoDebug.Log("[Save] GooglePlay. ResolveConflict");

            // A missing token or plugin aborts at once with UnknowError, and nothing is sent.
            if (string.IsNullOrEmpty(conflictToken) || _javaInstance == null)
            {
                ValbezoDebug.LogError("[Save] GooglePlay. ResolveConflict: wrong conflict identity! Abort resolution");

                if (onComplete != null)
                {
                    onComplete(new DistantUserSettingsResult(EUserSettingsResult.UnknowError));
                }
            }
            else
            {
                ValbezoDistantSaveCloudAndroidManager._onComplete = onComplete;

                // Sends the resolved save together with the conflict token; the outcome comes back
                // through the receiver component.
                _javaInstance.Call( "resolveConflict", System.Text.Encoding.UTF8.GetBytes(resolvedSave.ToJson()), conflictToken);
            }
        }

        public void CleanSave( System.Action<EUserSettingsResult> onComplete )
        {
            // Clearing the save is not offered here, and the answer is given synchronously.
            onComplete( EUserSettingsResult.FeatureUnavailable );
        }
    }
}
