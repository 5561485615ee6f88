/*
 * Forwards game-center calls to a GameCircle service through GameCircleSingleton and the AGS
 * client classes, covering achievement unlocks, score submission and the overlay screens. Each of
 * these calls first checks that the singleton is initialized; before that, writes report
 * ErrorUnknown and UI calls do nothing. Score submission completes through one-shot handlers on
 * the client's result events, while achievement failures are only logged.
 */
namespace Valbezo
{
	public class UserGameCenterGameCircle : IUserGameCenter
											, IUserGameCenterExternalUI, IUserAchievementsExternalUI, IUserLeaderboardsExternalUI
											, IUserAchievementWriter, IUserRankingWriter
	{

		public UserGameCenterGameCircle()
		{
		}

		public void Initialize(System.Action<EUserGameCenterResult> completionCallback)
  		{
  			// Initialization runs through the singleton, which receives the callback; once
  			// initialized, later calls report Success straight away.
  			if (!GameCircleSingleton.Instance.IsInitialized)
			{
				GameCircleSingleton.Instance.Initialize(completionCallback);
			}
			else
			{
				if(completionCallback != null)
				completionCallback(EUserGameCenterResult.Success);
			}
  		}
		
		public EUserGameCenterResult UnlockAchievement(string achievementId)
		{
			if (!GameCircleSingleton.Instance.IsInitialized)
			{
				return EUserGameCenterResult.ErrorUnknown;
			}

			// Success here means only that the request was sent; a later failure reaches only
			// OnUpdateAchievementFailed, which logs it.
			EUserGameCenterResult result = EUserGameCenterResult.Success;
			
			AGSAchievementsClient.UpdateAchievementProgress(achievementId, 100);
			// Removing before adding keeps exactly one subscription of the static handler, however
			// many achievements are unlocked.
			AGSAchievementsClient.UpdateAchievementFailedEvent-= OnUpdateAchievementFailed;
			AGSAchievementsClient.UpdateAchievementFailedEvent+= OnUpdateAchievementFailed;

			return result;
		}

		private static void OnUpdateAchievementFailed(string id, string error)
		{
			ValbezoDebug.LogError("[UserGameCenterGameCircle] Could not update achievement id "+id+" due to the following error: "+error);
		}

		public void SubmitRanking(string leaderboardId, long score, ERankingAggregation rankingAggregation, System.Action<EUserGameCenterResult> completionCallback)
		{
			if(!GameCircleSingleton.Instance.IsInitialized)
			{
				if(completionCallback != null)
				completionCallback(EUserGameCenterResult.ErrorUnknown);
				return;
			}			

			AGSLeaderboardsClient.SubmitScore(leaderboardId, (long)score);
			// The handlers are declared as null first so each lambda can refer to both and
			// unsubscribe them; whichever event fires first removes both, so the callback runs
			// once.
			System.Action<string, string> failedHandler = null;
			System.Action<string> succeededHandler = null;
			failedHandler = delegate(string id, string error) {
				AGSLeaderboardsClient.SubmitScoreFailedEvent -= failedHandler;
				AGSLeaderboardsClient.SubmitScoreSucceededEvent -= succeededHandler;
				ValbezoDebug.LogError("[UserGameCenterGameCircle]Could not submit score: "+error);	
				if(completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.ErrorUnknown);
				}
			};
			succeededHandler = delegate(string id) {
				AGSLeaderboardsClient.SubmitScoreFailedEvent -= failedHandler;
				AGSLeaderboardsClient.SubmitScoreSucceededEvent -= succeededHandler;
				if(completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.Success);
				}
			};
			AGSLeaderboardsClient.SubmitScoreFailedEvent += failedHandler;
			AGSLeaderboardsClient.SubmitScoreSucceededEvent += succeededHandler;
		}
		#region External UI
		public void ShowGameCenterUI()
		{
			ValbezoDebug.LogWarning("[UserGameCenterGameCircle] ShowGameCenterUI not supported yet");
		}
		
		public void ShowAchievementsUI()
		{
			if (!GameCircleSingleton.Instance.IsInitialized)
			{
				return;
			}

			AGSAchievementsClient.ShowAchievementsOverlay();
		}

		public void ShowAllLeaderboardsUI (string defaultLeaderboardId)
		{
			if (!GameCircleSingleton.Instance.IsInitialized)
			{
				return;
			}
			
			AGSLeaderboardsClient.ShowLeaderboardsOverlay();
		}
		
		public void ShowLeaderboardsUI(string leaderboardId)
		{
			// The leaderboard id is passed on, but ShowAllLeaderboardsUI does not use it, so the
			// overlay of all leaderboards opens.
			this.ShowAllLeaderboardsUI(leaderboardId);
		}

		public bool IsSignedIn()
		{
			// Being signed in is taken to mean the singleton is initialized.
			return GameCircleSingleton.Instance.IsInitialized;
		}
		#endregion External UI
	}
}
