/*
 * Fakes a game-center driver for debug builds. It reports success for sign-in and achievements,
 * keeps in-memory leaderboards named by build config variables, and can delay leaderboard reads to
 * imitate a network service. Initialize must run before SubmitRanking or ReadRankingPage, because
 * it fills the name-to-index map and the ranking list, whose positions must match. The delay range
 * for reads also comes from Initialize; until then, reads answer at once. Sign-in state starts
 * from the game center passed to the constructor and then changes only through SignIn and SignOut.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo
{
	public class UserGameCenterDebug : IUserGameCenter, IUserSignIn
									 , IUserGameCenterExternalUI, IUserAchievementsExternalUI, IUserLeaderboardsExternalUI
									 , IUserAchievementWriter, IUserAchievementsReader
									 , IUserRankingWriter, IUserRankingReader
	{
		/// <summary>
		/// Set by InitAsyncConfiguration; when true, ReadRankingPage answers after a random delay
		/// instead of calling back at once.
		/// </summary>
		private bool _asynchronousLeaderboardRead = false;
		private bool _isSignedIn = false;
		private List<UserGameCenterFakeRankings> _rankings = new List<UserGameCenterFakeRankings>();
		/// <summary>
		/// Maps a leaderboard name from the build config to its position in _rankings; both are
		/// filled in the same loop, so the indices line up.
		/// </summary>
		private Dictionary<string, int> _leaderboardIndexByName = new Dictionary<string, int>();

		/// <summary>
		/// The filters ReadRankingPage accepts; any other population or span gets
		/// ErrorFeatureNotSupported.
		/// </summary>
		private ERankingReaderPopulationFilter[] _availablePopulationFilters = new ERankingReaderPopulationFilter[]{ERankingReaderPopulationFilter.FriendsAroundMe, ERankingReaderPopulationFilter.WorldAroundMe};
		private ERankingReaderSpanFilter[] _availableSpanFilters = new ERankingReaderSpanFilter[]{ERankingReaderSpanFilter.All};

		/// <summary>
		/// Bounds for the random read delay; InitAsyncConfiguration overwrites them when its config
		/// variable is present.
		/// </summary>
		private float _asynchronousLeaderboardMinTime = 5f;
		private float _asynchronousLeaderboardMaxTime = 10f;

		#region Init / Exit
		public UserGameCenterDebug(EGameCenter currentGameCenter)
		{
			// Only AppleGameCenter starts signed in; every other value starts signed out until
			// SignIn is called.
			switch(currentGameCenter)
			{
			case EGameCenter.AppleGameCenter:
				this._isSignedIn = true;
				break;
			default:
				this._isSignedIn = false;
				break;
			}
			
    	}

      	public void Initialize(System.Action<EUserGameCenterResult> completionCallback)
		{
			// We say we successfully completed our work.
            EUserGameCenterResult completionCallbackResult = EUserGameCenterResult.Success;
			
			// ... and do our work.
			this.InitFakeLeaderboards();
			this.InitAsyncConfiguration();

			if (completionCallback != null)
			{
				completionCallback(completionCallbackResult);
			}
		}

		private void InitFakeLeaderboards()
		{
			int index = 0;
			// Keys are numbered with three digits from zero (leaderboard000, leaderboard001, ...),
			// and the scan stops at the first missing number, so a gap hides every later entry.
			// Each value is a leaderboard name; Dictionary.Add throws on a repeated name, so names
			// must be distinct and this must run only once.
			while (PlatformBridge.Instance.ContainsBuildConfigVariable("valbezo.game.debug.leaderboard" + index.ToString("000")))
			{
				this._rankings.Add(new UserGameCenterFakeRankings(100));
				this._leaderboardIndexByName.Add(PlatformBridge.Instance.GetBuildConfigVariable("valbezo.game.debug.leaderboard" + index.ToString("000")), index);

				index++;
			}
		}

		private void InitAsyncConfiguration()
		{
			// Initializing debug leaderboard status
			if (PlatformBridge.Instance.ContainsBuildConfigVariable("valbezo.game.debug.fakeasynchronousleaderboardread"))
			{
				string config = PlatformBridge.Instance.GetBuildConfigVariable("valbezo.game.debug.fakeasynchronousleaderboardread");
				// A value such as "2-5" gives min 2 and max 5; a single number such as "3" sets
				// both bounds to 3. If any part fails to parse, asynchronous reads stay off and
				// the value is logged.
				if (config.Contains("-"))
				{
					int separatorIndex = config.IndexOf('-');
					bool success = float.TryParse(config.Substring(0, separatorIndex), out this._asynchronousLeaderboardMinTime)
						&& float.TryParse(config.Substring(separatorIndex + 1), out this._asynchronousLeaderboardMaxTime);

					this._asynchronousLeaderboardRead = success;

					if (!success)
					{
						ValbezoDebug.LogError("[DebugFakeShopDriver] valbezo.game.debug.fakeasynchronousleaderboardread build config variable is malformed : " + config);
					}
				}
				else
				{
					bool success = float.TryParse(config, out this._asynchronousLeaderboardMinTime);
					if (success)
					{
						// Equal bounds make the random delay a fixed one.
						this._asynchronousLeaderboardMaxTime = this._asynchronousLeaderboardMinTime;
					}
					
					this._asynchronousLeaderboardRead = success;
					
					if (!success)
					{
						ValbezoDebug.LogError("[DebugFakeShopDriver] valbezo.game.debug.fakeasynchronousleaderboardread build config variable is malformed : " + config);
					}
				}
				
			}
			else
			{
				this._asynchronousLeaderboardRead = false;
			}
		}
		#endregion

		#region Sign-In
		public bool IsSignedIn()
		{
			return this._isSignedIn;
		}
		#endregion

		#region Achievments
		public EUserGameCenterResult UnlockAchievement(string achievementId)
		{
			EUserGameCenterResult completionCallbackResult = EUserGameCenterResult.Success;
			return completionCallbackResult;
		}

		public bool IsAchievementUnlocked(string achievementId)
		{
			bool result;
			// Reads the flag from the player's save under the achievement id; a missing entry
			// counts as locked.
			if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Player, achievementId, out result))
				return false;
			return result;
		}

		public void ReadAchievements(System.Action<EUserGameCenterResult> completionCallback)
		{
			EUserGameCenterResult completionCallbackResult = EUserGameCenterResult.Success;
			if (completionCallback != null)
			{
				completionCallback(completionCallbackResult);
			}
		}
		#endregion Achievments

		#region Ranking
		public void SubmitRanking(string leaderboardId, long score, ERankingAggregation rankingAggregation, System.Action<EUserGameCenterResult> completionCallback)
		{
			// Leaderboards not found by InitFakeLeaderboards are refused with ErrorAborted, and no
			// score is stored.
			if (!this._leaderboardIndexByName.ContainsKey(leaderboardId))
			{
				ValbezoDebug.LogError("[UserGameCenterDebug] leaderboardId \"" + leaderboardId + "\" has not been configured in the build config variables. Please define debug leaderboards as settings entries like this : \"valbezo.game.debug.leaderboardX\" -> leaderboardName");
				if (completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.ErrorAborted);
				}
				return;
			}

			this._rankings[this._leaderboardIndexByName[leaderboardId]].SubmitUserScore(score);
			if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.Success);
			}
		}

		public bool RankingReaderCanHandleMultipleRequests
		{
			get{return false;} // Driver destroys previous pagination results for you
		}

		public void ReadRankingPage(string leaderboardId, RankingReaderFilter rankingFilter, int maxResults, System.Action<EUserGameCenterResult, RankingReaderPage> completionCallback)
		{
			// Both the population and the span must be supported; this check runs before the
			// leaderboard name is looked up.
			if (this._availablePopulationFilters.Contains(rankingFilter.Population) && this._availableSpanFilters.Contains(rankingFilter.Span))
			{
				if (this._leaderboardIndexByName.ContainsKey(leaderboardId))
				{
					if (this._asynchronousLeaderboardRead)
					{
						// The page is built inside the delayed action, so it reflects the scores
						// when the action runs, not when the read was requested.
						ValbezoPostMessage.PostMessage(UnityEngine.Random.Range(this._asynchronousLeaderboardMinTime, this._asynchronousLeaderboardMaxTime) , ()=>{completionCallback(EUserGameCenterResult.Success, new DebugRankingReaderPage(this._rankings[this._leaderboardIndexByName[leaderboardId]], rankingFilter, maxResults));} );
					}
					else
					{
						completionCallback(EUserGameCenterResult.Success, new DebugRankingReaderPage(this._rankings[this._leaderboardIndexByName[leaderboardId]], rankingFilter, maxResults));
					}
				}
				else
				{
					ValbezoDebug.LogError("[UserGameCenterDebug] no leaderboard with id "+ leaderboardId);
					completionCallback(EUserGameCenterResult.ErrorUnknown, null);
				}
			}
			else
			{
				completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported, null);
			}
		}

		public List<ERankingReaderPopulationFilter> AvailablePopulationFilter
		{
			// Returns a fresh list copied from the array, so callers cannot change the filters
			// this driver accepts.
			get{return new List<ERankingReaderPopulationFilter>(this._availablePopulationFilters);}
		}

		public List<ERankingReaderSpanFilter> AvailableSpanFilter
		{
			get{return new List<ERankingReaderSpanFilter>(this._availableSpanFilters);}
		}
		#endregion Ranking
		#region External UI
		public void ShowGameCenterUI()
		{
		}

		public void ShowAchievementsUI()
		{
		}

		public void ShowAllLeaderboardsUI (string defaultLeaderboardId)
		{
		}

		public void ShowLeaderboardsUI(string leaderboard)
		{
		}

		public void SignIn(System.Action<EUserGameCenterResult> completionCallback)
		{
			// Always succeeds and marks the user signed in, whatever game center the constructor
			// received.
			this._isSignedIn = true;
			if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.Success);
			}
		}
		
		public void SignOut()
		{
			this._isSignedIn = false;
		}
		
		public string GetPlayerName()
		{
			return string.Empty;
		}
		#endregion External UI
	}
}
