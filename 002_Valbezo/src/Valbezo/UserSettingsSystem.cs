/*
 * Keeps the player's save: CurrentSave is the store the game reads and writes, Initialize loads
 * it from usersettings.json in the persistent data folder and Save writes it back. Until
 * Initialize has run (e.g. when the build disables user settings) the store lives in memory only
 * and Save writes nothing, so a save file is never overwritten by data that did not come from it.
 */
using System;
using System.IO;
using UnityEngine;

namespace Valbezo
{
	public class UserSettingsSystem
	{
		private const string SAVE_FILE_NAME = "usersettings.json";

		private static UserSettingsSystem _instance;
		private static UserSettings _currentSave;

		private bool _initialized;

		public static UserSettingsSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new UserSettingsSystem();
				}
				return _instance;
			}
		}

		public static UserSettings CurrentSave
		{
			get
			{
				if (_currentSave == null)
				{
					_currentSave = new UserSettings();
				}
				return _currentSave;
			}
		}

		private string SaveFilePath
		{
			get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
		}

		public void Initialize(Action callback)
		{
			if (File.Exists(SaveFilePath))
			{
				_currentSave = new UserSettings(File.ReadAllText(SaveFilePath));
				ValbezoDebug.Log("[UserSettingsSystem] Save loaded from " + SaveFilePath);
			}
			else
			{
				ValbezoDebug.Log("[UserSettingsSystem] No save yet at " + SaveFilePath + ", keeping the values set so far.");
			}
			_initialized = true;

			if (callback != null)
			{
				callback();
			}
		}

		public EUserSettingsResult Save()
		{
			if (!_initialized)
			{
				ValbezoDebug.LogWarning("[UserSettingsSystem] Not initialized: the save stays in memory.");
				return EUserSettingsResult.FeatureUnavailable;
			}

			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(SaveFilePath, CurrentSave.ToJson());
			return EUserSettingsResult.Success;
		}
	}
}
