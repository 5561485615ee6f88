/*
 * Receives the Android cloud-save plugin's results as Unity messages and turns them into
 * DistantUserSettingsResult objects for the single waiting request.
 * DistantUserSettingsProviderGooglePlay creates this component on a persistent GameObject, fills
 * the static _javaInstance and _driver fields, and stores each request's callback in _onComplete.
 * Each handler clears that callback and then calls it once, so a later signal without a new
 * request is only logged. A conflict reads the remote save from the plugin and returns it with its
 * version token, and a retrieval with status 0 reloads the latest state.
 */
using UnityEngine;
using Valbezo;
using System;
using System.Text;

public class ValbezoDistantSaveCloudAndroidManager : MonoBehaviour
{
    /// <summary>
    /// Holds one waiting request; a newer request replaces the stored callback.
    /// </summary>
    public static Action<DistantUserSettingsResult> _onComplete;
    public static DistantUserSettingsProviderGooglePlay _driver;
    public static AndroidJavaObject _javaInstance;

    public ValbezoDistantSaveCloudAndroidManager()
    {
    }

    public void OnStateConflict(string versionToken)
    {
        ValbezoDebug.Log("OnStateConflict, version token: " + versionToken);
        if (_onComplete != null)
        {
            // The conflict result carries both the remote save and the version token the caller
            // needs for ResolveConflict.
            DistantUserSettingsResult result = new DistantUserSettingsResult(EUserSettingsResult.Conflicting);

            result.resultToken = versionToken;

            byte[] distantByteArray;
            distantByteArray = _javaInstance.Call<byte[]>("retrieveConflictState", 1);
            string distantData = System.Text.Encoding.UTF8.GetString(distantByteArray);

            result.distantSave = new UserSettings(distantData);

            Action<DistantUserSettingsResult> onComplete = _onComplete;
            // Cleared before the call so each request is answered only once.
            _onComplete = null;
            onComplete(result);
        }
        else
        {
            ValbezoDebug.LogError("OnStateConflict, received a signal but no delegate registered!");
        }
    }

    public void OnStateRetrieved(string status)
    {
        ValbezoDebug.Log("OnStateRetrieved, status: " + status);

        if (_onComplete != null)
        {
            // http://developer.android.com/reference/com/google/android/gms/games/appcontent/AppContents.html
            UserSettings distantSave = null;

            int codeStatus;
            // The status arrives as text and is parsed into the plugin's result code.
            int.TryParse(status, out codeStatus);

            // Only status 0 loads save data; other codes return a null distantSave.
            if (codeStatus == 0)
            {
                // Reload to make sure we get the latest
                byte[] distantByteArray;
                distantByteArray = _javaInstance.Call<byte[]>("retrieveState");
                string distantData = System.Text.Encoding.UTF8.GetString(distantByteArray);

                distantSave = new UserSettings(distantData);
            }

            // The code is cast to EDistantUserSettingsGooglePlayResult and mapped through the
            // table that the provider constructor filled.
            DistantUserSettingsResult result = new DistantUserSettingsResult(DistantUserSettingsProviderGooglePlay._mapCloudResult[(EDistantUserSettingsGooglePlayResult)codeStatus]);

            result.distantSave = distantSave;

            Action<DistantUserSettingsResult> onComplete = _onComplete;
            _onComplete = null;
            onComplete(result);
        }
        else
        {
            ValbezoDebug.LogError("OnStateRetrieved, received a signal but no delegate registered!");
        }
    }
}
