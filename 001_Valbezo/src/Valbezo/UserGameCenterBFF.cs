/*
 * Lazily created singleton that exposes per-platform achievement and leaderboard identifier
 * tables, forwards achievement unlocks to UserGameCenter by enum name, and logs an analytics event
 * each time UserGameCenter raises its unlock event. Subscription to that event happens in the
 * constructor, so any instance starts listening as soon as it is built. Initialize performs no
 * authentication and reports success at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Valbezo
{
	internal class UserGameCenterBFF
	{
		/// <summary>
		/// The arrays are returned by reference from the getters below, so a caller that writes
		/// into one changes it for every later caller.
		/// </summary>
		private readonly string[] _achievementsStringCorrespondanceiOS = new []
		{
			"Achievement_01_dday",
			"Achievement_02_airforce",
			"Achievement_03_promising",
			"Achievement_04_leftbehind",
			"Achievement_05_experimental",
			"Achievement_06_accountant",
			"Achievement_07_elite",
			"Achievement_08_sharpshot",
			"Achievement_09_liberator",
			"Achievement_10_veteran",
			"Achievement_11_collector",
			"Achievement_12_leader"
		};

		private readonly string[] _achievementsStringCorrespondance = new []
		{
			"Achievement_01",
			"Achievement_02",
			"Achievement_03",
			"Achievement_04",
			"Achievement_05",
			"Achievement_06",
			"Achievement_07",
			"Achievement_08",
			"Achievement_09",
			"Achievement_10",
			"Achievement_11",
			"Achievement_12"
		};

		/// <summary>
		/// This single leaderboard table is returned for the iOS, GameCircle and Google Play
		/// getters alike.
		/// </summary>
		private readonly string[] _leaderboardStringCorrespondance = new []
		{
			"Leaderboard_TotalScore_Rookie",
			"Leaderboard_TotalScore_Elite",
			"Leaderboard_SurvivalScore"
		};

		private static UserGameCenterBFF _instance = null;

		public static UserGameCenterBFF Instance
		{
			get
			{
				// Creation is not locked; the first access builds the instance, which also
				// subscribes it to the unlock event.
				if (_instance == null)
				{
					_instance = new UserGameCenterBFF();
				}
				return _instance;
			}
		}

		public string[] Achievements
		{
			get
			{
				// Enum.GetNames builds a new array on every call, ordered by the enum's underlying
				// values.
				return Enum.GetNames(typeof(EAchievementsBFF));
			}
		}

		public string[] AchievementsiOSCorrespondance
		{
			get
			{
				return _achievementsStringCorrespondanceiOS;
			}
		}

		public string[] LeaderboardsiOSCorrespondance
		{
			get
			{
				return _leaderboardStringCorrespondance;
			}
		}

		// UserGameCenter Cross platform achievements

		public string[] AchievementsGameCircleCorrespondance
		{
			get
			{
				return _achievementsStringCorrespondance;
			}
		}

		public string[] LeaderboardsGameCircleCorrespondance
		{
			get
			{
				return _leaderboardStringCorrespondance;
			}
		}

		/// <summary>
		/// Google Play uses the same plain-numbered table as GameCircle, not the longer iOS names.
		/// </summary>
		public string[] AchievementsGooglePlayCorrespondance
		{
			get
			{
				return _achievementsStringCorrespondance;
			}
		}

		public string[] LeaderboardsGooglePlayCorrespondance
		{
			get
			{
				return _leaderboardStringCorrespondance;
			}
		}

		public UserGameCenterBFF()
		{
			UserGameCenter.onAchievementUnlocked += OnAchievementUnlocked;
		}

		~UserGameCenterBFF()
		{
			UserGameCenter.onAchievementUnlocked -= OnAchievementUnlocked;
		}

		/// <summary>
		/// Invokes the callback synchronously with a success result; a null callback is simply
		/// ignored.
		/// </summary>
		public void Initialize(Action<EUserGameCenterResult> completionCallback)
		{
			if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.E_AUTHENTICATION_SUCCESS);
			}
		}

		public void UnlockAchievements(EAchievementsBFF achievementId)
		{
			// The enum member's name is the identifier string sent, so renaming a member changes
			// the identifier.
			UserGameCenter.Instance.UnlockAchievements(achievementId.ToString());
		}

		private void OnAchievementUnlocked(string achievementId)
		{
			var additionalData = new Dictionary<string, string>();

			string missionNumberStr;
			if (ValbezoGame.IsInGame())
			{
				// FindIndex returns -1 when no map name matches the current level, so the value
				// becomes "0"; a match at index 0 becomes "1".
				missionNumberStr =
					(Array.FindIndex(StaticGameData.mapInfos, mapInfo => mapInfo.mapName.Equals(LoadingSceneManager.CurrentLevelName)) + 1).ToString();
			}
			else
			{
				missionNumberStr = "Menu";
			}

			additionalData.Add("PlayingMission", missionNumberStr);
			additionalData.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
			additionalData.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());

			// The event name is built by concatenation, e.g. an id of "X" gives
			// "achievementXComplete".
			Analytics.instance.LogEvent("achievement" + achievementId + "Complete", additionalData);
		}
	}
}
