/*
 * Provides one process-wide entry point to the platform's game service (achievements,
 * leaderboards, sign-in and system UI) through a single driver picked at construction. Each
 * optional capability is found by casting the driver to an interface; a null result means the
 * feature is unsupported. Initialize maps local achievement and leaderboard names to driver ids
 * taken from build config variables, then starts the driver. On success with a signed-in user, it
 * reads the remote achievements and merges them with the unlock flags kept in the local save. Most
 * calls are refused until the driver's init result is Success. Ranking reads are queued one at a
 * time when the driver cannot take concurrent requests.
 */
namespace Valbezo
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class UserGameCenter
	{
		IUserGameCenter				_driver;
		IUserAchievementsReader		_achievementReader;
		IUserAchievementWriter		_achievementWriter;

		IUserRankingReader			_rankingReader;
		IUserRankingWriter			_rankingWriter;

		IUserGameCenterExternalUI	_gameCenterExternalUI;
		IUserAchievementsExternalUI _achievementsExternalUI;
		IUserLeaderboardsExternalUI _leaderboardsExternalUI;

		IUserSignIn					_userSignIn;

		/// <summary>
		/// This stays Unknown when the desktop debug driver is used or when no driver was found.
		/// </summary>
		EGameCenter					_current = EGameCenter.Unknown;
		string						_defaultLeaderboardId;
		IUserGameCenterConfig		_lastConfigUsed;

		/// <summary>
		/// This starts as a non-success value, so every gated call refuses until the driver's
		/// Initialize callback reports Success.
		/// </summary>
		EUserGameCenterResult _driverInitializationReturnedValue = EUserGameCenterResult.ErrorUnknown;
		/// <summary>
		/// The four maps are kept in pairs (name to id and id to name), so Initialize can reject a
		/// duplicate on either side.
		/// </summary>
		Dictionary<string, string> _driverAchievementIdByAchievementName    = new Dictionary<string, string>();
		Dictionary<string, string> _achievementNameByDriverAchievementId    = new Dictionary<string, string>();
		Dictionary<string, string> _driverLeaderboardIdByLeaderboardName    = new Dictionary<string, string>();
		Dictionary<string, string> _leaderboardNameByDriverLeaderboardId    = new Dictionary<string, string>();

		/// <summary>
		/// This is set while a driver ranking read is pending. OnReadRankingPageCompleted clears
		/// it.
		/// </summary>
		bool _rankingReaderRequestInProgress;
		/// <summary>
		/// Ranking reads waiting for the pending one to finish. They are used only when the driver
		/// reports it cannot handle multiple requests.
		/// </summary>
		Queue<RankingReaderData> _rankingReaderWaitingQueue = new Queue<RankingReaderData>();
		
		/// <summary>
		/// Drivers are tried in order: GameCircle, then Google Play (only if its build variable is
		/// true), then the debug driver on any non-Android platform. On Android without either
		/// plugin, no driver is set.
		/// </summary>
		UserGameCenter()
		{
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.gamecircle"))
			{
				ValbezoDebug.Log("[UserGameCenter] Game circle service enabled");
				_current = EGameCenter.AmazonGameCircle;

				_driver = new UserGameCenterGameCircle();
			}
			else if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice") && BuildConfigVariables.Instance.GetVariableAsBool("valbezo.googleplaygameservice.gamecenter.available"))
			{   
				ValbezoDebug.Log("[UserGameCenter] Google play service enabled");
				_current = EGameCenter.GoogleGameServices;

                _driver = new UserGameCenterGooglePlayServiceAndroid();
			}
			else if (Application.platform != RuntimePlatform.Android)
			{
				ValbezoDebug.Log("[UserGameCenter] Debug game center enabled (desktop)");
				// _current is still Unknown at this point, so the debug driver receives Unknown.
				_driver = new UserGameCenterDebug(_current);
			}

			if (_driver == null)
			{
				ValbezoDebug.Log("[UserGameCenter] No gameCenter found");
			}

			// A cast with `as` on a null driver yields null, so with no driver every capability
			// field is null.
			_achievementReader		= _driver as IUserAchievementsReader;
			_achievementWriter		= _driver as IUserAchievementWriter;
			_rankingReader			= _driver as IUserRankingReader;
			_rankingWriter			= _driver as IUserRankingWriter;

			_gameCenterExternalUI	= _driver as IUserGameCenterExternalUI;
			_achievementsExternalUI	= _driver as IUserAchievementsExternalUI;
			_leaderboardsExternalUI = _driver as IUserLeaderboardsExternalUI;

			_userSignIn				= _driver as IUserSignIn;
		}

		public IUserGameCenterConfig lastConfigUsed
		{
			get { return _lastConfigUsed; }
		}

		#region singleton
		private static UserGameCenter _instance = null;
		public static UserGameCenter Instance
		{
			get
			{
				if (_instance == null)
				{
					// The instance is created on first access, and that is when the driver is
					// chosen.
					_instance = new UserGameCenter(); ;
				}
				return _instance;
			}
		}
		#endregion

		#region events
		public static event Action<string> onAchievementUnlocked;
		public static event Action onShowExternalGameCenterUI;
		public static event Action onShowExternalAchievementUI;
		public static event Action onShowExternalLeaderboardsUI;
		public static event Action<string> onShowExternalSpecificLeaderboardUI;
		#endregion


		public EGameCenter Current
		{
			get { return _current; }
		}

		/// <summary>
		/// Returns true if the driver has properly initialized itself, false
		/// otherwise.
		/// </summary>
		public bool IsInitialized()
		{
			// This reflects only the most recent result delivered by the driver's Initialize
			// callback.
			return _driverInitializationReturnedValue == EUserGameCenterResult.Success;
		}
			
		/// <summary>
		/// Returns true if this driver has the requested features available,
		/// this has to be re-checked each time since the driver might have
		/// been flagged since then depending on the driver implementation.
		/// </summary>
		public bool HasFeature(EUserGameCenterFeatures feature)
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
				return false;
			}

			switch (feature)
			{
			// Every case requires a successful init first. LeaderboardsReaderGetMore is reported
			// as unavailable whatever the driver supports.
			case EUserGameCenterFeatures.GameCenter:					return _driver != null;
			case EUserGameCenterFeatures.AchievementsWriter:			return _achievementWriter != null;
			case EUserGameCenterFeatures.LeaderboardsWriter:			return _rankingWriter != null;
			case EUserGameCenterFeatures.LeaderboardsReader:			return _rankingReader != null;
			case EUserGameCenterFeatures.AchievementsReader:			return _achievementReader != null;
			case EUserGameCenterFeatures.LeaderboardsSystemUI:			return _leaderboardsExternalUI != null;
			case EUserGameCenterFeatures.AchievementsSystemUI:			return _achievementsExternalUI != null;
			case EUserGameCenterFeatures.GameCenterSystemUI:			return _gameCenterExternalUI != null;
			case EUserGameCenterFeatures.LeaderboardsReaderGetMore:		return false;
			default:
				return false;
			}
		}

		/// <summary>
		/// With no driver this aborts before storing the config. Calling it again walks the config
		/// once more; names already mapped hit the duplicate branch, are logged and are skipped.
		/// </summary>
		public void Initialize(IUserGameCenterConfig gameConfig, Action<EUserGameCenterResult> completionCallback)
		{
			if (_driver == null)
			{
				if (completionCallback != null) { completionCallback(EUserGameCenterResult.ErrorAborted); }
				return;
			}

			_lastConfigUsed = gameConfig;

			foreach (string achievement in gameConfig.Achievements)
			{
				// The driver id comes from the build config variable named after the achievement.
				// If that variable is missing, the local name is used as the id.
				string configVariableName = "valbezo.game.achievements." + achievement;
				string driverAchievementId;
				if (PlatformBridge.Instance.ContainsBuildConfigVariable(configVariableName))
				{
					driverAchievementId = PlatformBridge.Instance.GetBuildConfigVariable(configVariableName);
				}
				else
				{
					ValbezoDebug.LogError("[UserGameCenter] Achievement \"" + achievement + "\" has not been configured within the build config variables. Please define a build config variable \"" + configVariableName + "\" whose value defines the actual achievement id to be used by the driver. The default name of the achievement ( \"" + achievement + "\" ) will be used as a substitute but the driver will probably encounter errors each time this achievement is read and written.");
					driverAchievementId = achievement;
				}

				// The first mapping wins. For example, if achievements "a" and "b" both resolve to
				// id X, "b" is logged and left unmapped.
				bool isLocalNameAlreadyUsed		= _driverAchievementIdByAchievementName.ContainsKey(achievement);
				bool isDriverIdAlreadyUsed		= _achievementNameByDriverAchievementId.ContainsKey(driverAchievementId);

				if (isLocalNameAlreadyUsed)
				{
					Debug.LogError("[UserGameCenter] Multiple achievements are named \"" + achievement + "\". Ignoring it.");
				}
				else if (isDriverIdAlreadyUsed)
				{
					Debug.LogError("[UserGameCenter] Multiple achievements ( \"" + _achievementNameByDriverAchievementId[driverAchievementId] + "\" and \"" + achievement + "\" ) have the same id \"" + driverAchievementId + "\". Ignoring \"" + achievement + "\".");
				}
				else
				{
					_driverAchievementIdByAchievementName.Add(achievement, driverAchievementId);
					_achievementNameByDriverAchievementId.Add(driverAchievementId, achievement);
				}
			}

			foreach (string leaderboard in gameConfig.Leaderboards)
			{
				string configVariableName = "valbezo.game.leaderboards." + leaderboard;
				string driverLeaderboardId;

				if (PlatformBridge.Instance.ContainsBuildConfigVariable(configVariableName))
				{
					driverLeaderboardId = PlatformBridge.Instance.GetBuildConfigVariable(configVariableName);
				}
				else
				{
					ValbezoDebug.LogError("[UserGameCenter] Leaderboard \"" + leaderboard + "\" has not been configured within the build config variables. Please define a build config variable \"" + configVariableName + "\" whose value defines the actual leaderboard id to be used by the driver. The default name of the leaderboard ( \"" + leaderboard + "\" ) will be used as a substitute but the driver will probably encounter errors each time this leaderboard is read and written.");
					driverLeaderboardId = leaderboard;
				}

				bool isLocalNameAlreadyUsed = _driverLeaderboardIdByLeaderboardName.ContainsKey(leaderboard);
				bool isDriverIdAlreadyUsed = _leaderboardNameByDriverLeaderboardId.ContainsKey(driverLeaderboardId);

				if (isLocalNameAlreadyUsed)
				{
					Debug.LogError("[UserGameCenter] Multiple leaderboards are named \"" + leaderboard + "\". Ignoring it.");
				}
				else if (isDriverIdAlreadyUsed)
				{
					Debug.LogError("[UserGameCenter] Multiple leaderboards ( \"" + _leaderboardNameByDriverLeaderboardId[driverLeaderboardId] + "\" and \"" + leaderboard + "\" ) have the same id \"" + driverLeaderboardId + "\". Ignoring \"" + leaderboard + "\".");
				}
				else
				{
					_driverLeaderboardIdByLeaderboardName.Add(leaderboard, driverLeaderboardId);
					_leaderboardNameByDriverLeaderboardId.Add(driverLeaderboardId, leaderboard);

					// The first leaderboard mapped successfully becomes the default.
					// ShowAllLeaderboardsUI passes it to the driver.
					if (_defaultLeaderboardId == null)
					{
						_defaultLeaderboardId = driverLeaderboardId;
					}
				}
			}

			_driver.Initialize((EUserGameCenterResult result) =>
				{
					// The result is stored before anything else, so the IsSignedIn and
					// ReadAchievements calls below pass their init checks.
					_driverInitializationReturnedValue = result;
					if (result == EUserGameCenterResult.Success && Instance.IsSignedIn())
					{
						ValbezoDebug.Log("[UserGameCenter] Successfully signed-in. Reading/caching achievements (if supported/needed on this platform).");
						// On this path the caller's callback receives the achievement-read result
						// rather than the driver init result.
						ReadAchievements(completionCallback);
					}
					else
					{
						if (completionCallback != null) { completionCallback(result); }
					}
				});
		}

		public bool IsSignedIn()
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter] Driver not initialized: " + _driverInitializationReturnedValue);
				return false;
			}

			// This needs a successful init and a driver that reports a signed-in user.
			return _driver != null && _driver.IsSignedIn();
		}

		public bool CanSignInOrOut()
		{
			// This depends only on the driver having the sign-in capability, not on init.
			return _userSignIn != null;
		}

		public void SignIn(Action<EUserGameCenterResult> completionCallback)
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter] Driver not initialized: " + _driverInitializationReturnedValue);
				if (completionCallback != null) { completionCallback(EUserGameCenterResult.ErrorAborted); }
				return;
			}

			if (_userSignIn != null)
			{
				_userSignIn.SignIn((EUserGameCenterResult result) =>
					{
						if (result == EUserGameCenterResult.Success)
						{
							// After a successful sign-in, achievements are read and synced, and
							// the caller gets that read result.
							ReadAchievements(completionCallback);
						}
						else
						{
							if (completionCallback != null) { completionCallback(result); }
						}
					});
			}
			else
			{
				if (completionCallback != null) { completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported); }
			}
		}

		/// <summary>
		/// Signs out from the external user profile
		/// </summary>
		public void SignOut()
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
				return;
			}

			if (_userSignIn != null)
			{
				_userSignIn.SignOut();
			}
		}

		/// <summary>
		/// Returns a user visible string representing the current user.
		/// </summary>
		public string GetPlayerName()
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
				return string.Empty;
			}

			// An empty string is returned when init failed or the driver has no sign-in
			// capability.
			if (_userSignIn != null)
			{
				return _userSignIn.GetPlayerName();
			}

			return string.Empty;
		}

		/// <summary>
		/// The UI methods check only the capability, not the init result. The event fires only
		/// after the driver call.
		/// </summary>
		public void ShowGameCenterUI()
		{
			if (_gameCenterExternalUI != null)
			{
				_gameCenterExternalUI.ShowGameCenterUI();

				if (onShowExternalGameCenterUI != null)
				{
					onShowExternalGameCenterUI();
				}
			}
			else
			{
				ValbezoDebug.LogError("[UserGameCenter] ShowGameCenterUI: invalid call, feature not supported!");
			}
		}

		public void ShowAchievementsUI()
		{
			if (_achievementsExternalUI != null)
			{
				_achievementsExternalUI.ShowAchievementsUI();

				if (onShowExternalAchievementUI != null)
				{
					onShowExternalAchievementUI();
				}
			}
			else
			{
				ValbezoDebug.LogError("[UserGameCenter] ShowAchievementsUI: invalid call, feature not supported!");
			}
		}

		public void ShowAllLeaderboardsUI()
		{
			if (_leaderboardsExternalUI != null)
			{

				// This is null if no leaderboard was mapped during Initialize.
				_leaderboardsExternalUI.ShowAllLeaderboardsUI(_defaultLeaderboardId);
				if (onShowExternalLeaderboardsUI != null)
				{
					onShowExternalLeaderboardsUI();
				}
			}
			else
			{
				ValbezoDebug.LogError("[UserGameCenter] ShowAllLeaderboardsUI: invalid call, feature not supported!");
			}
		}

		public void ShowLeaderboardsUI(string leaderboardName)
		{
			if (_leaderboardsExternalUI != null)
			{
				// An unknown name is logged and an empty id is passed to the driver.
				_leaderboardsExternalUI.ShowLeaderboardsUI(GetLeaderboardId(leaderboardName));

				if (onShowExternalSpecificLeaderboardUI != null)
				{
					onShowExternalSpecificLeaderboardUI(leaderboardName);
				}
			}
			else
			{
				ValbezoDebug.LogError("[UserGameCenter] ShowLeaderboardsUI: invalid call, feature not supported!");
			}
		}

		/// <summary>
		/// This does nothing when init has not succeeded, so no local flag is written then. The
		/// local flag is keyed by the local name, not the driver id.
		/// </summary>
		public void UnlockAchievements(string achievementName)
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				return;
			}

			string driverAchievementName = GetAchievementId(achievementName);

			bool previouslyUnlocked = false;
			// The body runs when the flag is missing or false. An already unlocked achievement is
			// neither resent nor announced again.
			if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Player, achievementName, out previouslyUnlocked) || previouslyUnlocked == false)
			{
				if (_achievementWriter != null)
				{
					_achievementWriter.UnlockAchievement(driverAchievementName);
				}

				if (onAchievementUnlocked != null)
				{
					onAchievementUnlocked(achievementName);
				}

				// The local flag is set to true even without a writer capability, so the unlock is
				// remembered and pushed on a later sync.
				UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Player, achievementName, true);
			}
		}

		/// <summary>
		/// This returns an empty string, after logging, for names that were not mapped in
		/// Initialize.
		/// </summary>
		string GetAchievementId(string achievementName)
		{
			if (_driverAchievementIdByAchievementName.ContainsKey(achievementName))
			{
				return _driverAchievementIdByAchievementName[achievementName];
			}

			ValbezoDebug.LogError("[UserGameCenter] The achievement \"" + achievementName + "\" does not exist.");
			return string.Empty;
		}

		void ReadAchievements(Action<EUserGameCenterResult> completionCallback)
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
				if (completionCallback != null) { completionCallback(EUserGameCenterResult.ErrorAborted); }
			}

			// With no reader capability, Success is reported because there is nothing remote to
			// read or merge.
			if (_achievementReader != null)
			{
				_achievementReader.ReadAchievements((EUserGameCenterResult result) =>
					{
						ValbezoDebug.Log("[UserGameCenter] Achievements reading completed. Result=" + result);
						if (result == EUserGameCenterResult.Success)
						{
							// Local and remote states are merged only after a successful read. A
							// failed read leaves local flags untouched.
							SynchronizeAchievements();
						}

						if (completionCallback != null) { completionCallback(result); };
					});
			}
			else
			{
				if (completionCallback != null)
				{
					ValbezoDebug.Log("[UserGameCenter] Achievements reading not needed on this platform.");
					completionCallback(EUserGameCenterResult.Success);
				}
			}
		}


		/// <summary>
		/// Will check all values which achievement was activated and was lost and which local
		/// by asking the driver about known achievements.
		/// 
		/// The driver must be properly initialized.
		/// </summary>
		void SynchronizeAchievements()
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter] Driver not initialized: " + _driverInitializationReturnedValue);
				return;
			}

			bool isClientUnlocked;
			// Only achievements mapped in Initialize are synced. Other saved flags are ignored.
			foreach (string localAchievementName in _driverAchievementIdByAchievementName.Keys)
			{
				// fills local store value if not set already.
				if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Player, localAchievementName, out isClientUnlocked))
				{
					// A missing flag is written as false, so later lookups find an explicit value.
					UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Player, localAchievementName, false);
					isClientUnlocked = false;
				}

				if (isClientUnlocked)
				{
					// Local unlocks are sent to the driver again on every sync, so remote state
					// catches up with unlocks made while offline or without a writer.
					if (_achievementWriter != null)
					{
						_achievementWriter.UnlockAchievement(GetAchievementId(localAchievementName));
					}
				}
				else
				{
					// here we need to check if we have unlocked the achievement remotly
					bool isDriverUnlocked = IsAchievementDriverUnlocked(localAchievementName);
					if (isDriverUnlocked)
					{
						// The merge is a union: a remote unlock sets the local flag, but nothing
						// here ever resets a local true to false.
						UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Player, localAchievementName, true);
					}
				}
			}
		}

		/// <summary>
		/// Will ask the driver directly instead of using the locally stored values.
		/// 
		/// The driver must be properly initialized and the achievements must have
		/// been correctly read by the driver before calling this method, as the
		/// answer will not be reliable otherwise.
		/// </summary>
		/// <param name="achievementName">Achievement name.</param>
		bool IsAchievementDriverUnlocked(string achievementName)
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter] Driver not initialized : " + _driverInitializationReturnedValue);
				return false;
			}

			// This is false when the driver has no reader capability.
			return _achievementReader != null && _achievementReader.IsAchievementUnlocked(GetAchievementId(achievementName));
		}

		/// <summary>
		/// Get the current (cached) value of the given achievement.
		/// </summary>
		public bool IsAchievementUnlocked(string achievementName)
		{
			bool unlocked = false;
			if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Player, achievementName, out unlocked))
			{
				return false;
			}

			return unlocked;
		}



		public void SubmitRanking(string leaderboardName, long score, Action<EUserGameCenterResult> completionCallback)
		{
			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter]Driver not initialized: " + _driverInitializationReturnedValue);
				if (completionCallback != null) { completionCallback(EUserGameCenterResult.ErrorAborted); }
				return;
			}

			if (_rankingWriter != null)
			{
				// Scores are always submitted with Max aggregation. An unknown leaderboard name
				// becomes an empty id.
				_rankingWriter.SubmitRanking(GetLeaderboardId(leaderboardName), score, ERankingAggregation.Max, completionCallback);
			}
			else
			{
				if (completionCallback != null) { completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported); }
			}
		}

		string GetLeaderboardId(string leaderboardName)
		{
			if (_driverLeaderboardIdByLeaderboardName.ContainsKey(leaderboardName))
			{
				return _driverLeaderboardIdByLeaderboardName[leaderboardName];
			}
			else
			{
				ValbezoDebug.LogError("[UserGameCenter] The leaderboard \"" + leaderboardName + "\" does not exist.");
				return string.Empty;
			}
		}

		public void ReadRankingPage(string leaderboardName, RankingReaderFilter rankingFilter, int maxResults, Action<EUserGameCenterResult, RankingReaderPage> completionCallback)
		{
			// The queue check runs before the init check, so a queued request is checked again
			// when it is dequeued and replayed.
			if (_rankingReader != null && !_rankingReader.RankingReaderCanHandleMultipleRequests && _rankingReaderRequestInProgress)
			{
				RankingReaderData data = new RankingReaderData();
				data.leaderboardName = leaderboardName;
				data.filter = rankingFilter;
				data.maxResults = maxResults;
				data.completionCallback = completionCallback;
				_rankingReaderWaitingQueue.Enqueue(data);
				ValbezoDebug.Log("[UserGameCenter] ReadRankingPage. Previous request still in progress and this platform does not handle multiple requests. Adding to queue.");
				return;
			}

			if (_driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[UserGameCenter] Driver not initialized: " + _driverInitializationReturnedValue);
				// Failure paths also go through OnReadRankingPageCompleted, so the in-progress
				// flag is cleared and the queue keeps draining.
				OnReadRankingPageCompleted(EUserGameCenterResult.ErrorAborted, null, completionCallback);
				return;
			}

			if (_rankingReader != null)
			{
				// The flag is set before the driver call and is cleared only when the completion
				// handler runs.
				_rankingReaderRequestInProgress = true;
				_rankingReader.ReadRankingPage(GetLeaderboardId(leaderboardName), rankingFilter, maxResults, (EUserGameCenterResult result, RankingReaderPage page) =>
				{
					OnReadRankingPageCompleted(result, page, completionCallback);
				});
			}
			else
			{
				OnReadRankingPageCompleted(EUserGameCenterResult.ErrorFeatureNotSupported, null, completionCallback);
			}
		}

		void OnReadRankingPageCompleted(EUserGameCenterResult result, RankingReaderPage page, Action<EUserGameCenterResult, RankingReaderPage> completionCallback)
		{
			// The flag is cleared first so that the replayed request below is not queued again
			// behind itself.
			_rankingReaderRequestInProgress = false;

			if (_rankingReaderWaitingQueue != null && _rankingReaderWaitingQueue.Count > 0)
			{
				ValbezoDebug.Log("[UserGameCenter] OnReadRankingPageCompleted. Launching next queued read request.");
				RankingReaderData data = _rankingReaderWaitingQueue.Dequeue();
				// The next queued read starts before this caller's callback runs. If the driver
				// completes synchronously, the queued request's callback fires first.
				ReadRankingPage(data.leaderboardName, data.filter, data.maxResults, data.completionCallback);
			}

			if (completionCallback != null) { completionCallback(result, page); };
		}

		public bool HasPopulationFilter(ERankingReaderPopulationFilter filter)
		{
			if (_rankingReader != null)
			{
				// The filter checks ask the reader capability directly and do not require a
				// successful init.
				return _rankingReader.AvailablePopulationFilter.Contains(filter);
			}

			return false;
		}

		public bool HasTimeSpanFilter(ERankingReaderSpanFilter filter)
		{
			if (_rankingReader != null)
			{
				return _rankingReader.AvailableSpanFilter.Contains(filter);
			}

			return false;
		}

		public bool HasRankingReaderFilter(RankingReaderFilter filter)
		{
			// A filter is supported only when both its population and its span are supported.
			return HasPopulationFilter(filter.Population) && HasTimeSpanFilter(filter.Span);
		}

	}
}
