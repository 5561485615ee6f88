/*
 * The cloud copy of the player's save. It goes through Google Play's saved games on Android
 * (DistantUserSettingsProviderGooglePlay, with the com.valbezo.googleplaygameservice plug-in); on
 * any other platform there is no provider and every request answers FeatureUnavailable. A save read
 * from the cloud is cached in the persistent data folder (distantusersettings.json).
 */
using System;
using System.IO;
using UnityEngine;

namespace Valbezo
{
	public class DistantUserSettingsSystem
	{
		private const string CACHE_FILE_NAME = "distantusersettings.json";

		private static DistantUserSettingsSystem _instance;

		private IDistantUserSettingsProvider _provider;

		public static DistantUserSettingsSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DistantUserSettingsSystem();
				}
				return _instance;
			}
		}

		private DistantUserSettingsSystem()
		{
			if (Application.platform == RuntimePlatform.Android && PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice"))
			{
				_provider = new DistantUserSettingsProviderGooglePlay();
			}
		}

		public void Initialize(Action callback)
		{
			if (_provider != null)
			{
				_provider.Initialize(CacheDistantSave);
			}
			else
			{
				ValbezoDebug.Log("[DistantUserSettingsSystem] No cloud save on this platform.");
			}

			if (callback != null)
			{
				callback();
			}
		}

		public void RetrieveAndCacheFromServer(Action<EUserSettingsResult> onComplete)
		{
			if (_provider == null)
			{
				if (onComplete != null)
				{
					onComplete(EUserSettingsResult.FeatureUnavailable);
				}
				return;
			}

			_provider.LoadFromServer((DistantUserSettingsResult result) =>
			{
				CacheDistantSave(result);
				if (onComplete != null)
				{
					onComplete(result.result);
				}
			});
		}

		private void CacheDistantSave(DistantUserSettingsResult result)
		{
			ValbezoDebug.Log("[DistantUserSettingsSystem] Cloud answer: " + result.result);
			if (result.distantSave == null)
			{
				return;
			}

			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(Path.Combine(Application.persistentDataPath, CACHE_FILE_NAME), result.distantSave.ToJson());
		}
	}
}
