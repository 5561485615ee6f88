/*
 * Debug console module for the game-center service: it reports itself under the "GameCenter"
 * category, and each command forwards to the UserGameCenter singleton and logs the outcome.
 * Commands that take an id have a companion ...Params method. That method offers achievement or
 * leaderboard ids from lastConfigUsed while no argument is chosen, and returns null once one is.
 * The UI commands check HasFeature before opening anything and log the flag whether or not the UI
 * opened.
 */
using UnityEngine;
using Valbezo;
using System.Collections.Generic;
using System.Linq;

public class DebugConsoleGameCenter : MonoBehaviour, IDebugConsoleModule
{
	public string NameAsCategory { get { return "GameCenter"; } }

	public bool RelevantAsCategory() { return true; }

	public List<string> GetCommands()
	{
		return new List<string>();
	}

	public void IsSignedIn(object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] IsSignedIn returned: " + UserGameCenter.Instance.IsSignedIn().ToString());
	}

	public void SignIn(object[] args)
	{
		UserGameCenter.Instance.SignIn((result) => { ValbezoDebug.Log("[DebugConsoleGameCenter] SignIn returned: " + result); });
	}

	public void SignOut(object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] SignOut");
		UserGameCenter.Instance.SignOut();
	}

	public void GetPlayerName(object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] GetPlayerName returned: " + UserGameCenter.Instance.GetPlayerName());
	}

	public void ShowGameCenterUI(object[] args)
	{
		bool hasFeature = UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.GameCenterSystemUI);
		if (hasFeature)
			UserGameCenter.Instance.ShowGameCenterUI();
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowGameCenterUI returned: " + hasFeature.ToString());
	}

	public void ShowAchievementsUI(object[] args)
	{
		bool hasFeature = UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.AchievementsSystemUI);
		if (hasFeature)
			UserGameCenter.Instance.ShowAchievementsUI();
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowAchievementsUI returned: " + hasFeature.ToString());
	}

	public void ShowAllLeaderboardsUI(object[] args)
	{
		// Checks the GameCenterSystemUI feature, the same flag ShowGameCenterUI checks.
		bool hasFeature = UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.GameCenterSystemUI);
		if (hasFeature)
			UserGameCenter.Instance.ShowAllLeaderboardsUI();
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowAllLeaderboardsUI returned: " + hasFeature.ToString());
	}

	public void ShowLeaderboardsUI(object[] args)
	{
		// args[0] is passed through as the leaderboard id and is read only when the feature is
		// present.
		bool hasFeature = UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.LeaderboardsSystemUI);
		if (hasFeature)
			UserGameCenter.Instance.ShowLeaderboardsUI(args[0].ToString());
		ValbezoDebug.Log("[DebugConsoleGameCenter] GameCenter has external ShowLeaderboardsUI returned: " + hasFeature.ToString());
	}

	/// <summary>
	/// With no argument chosen yet, returns a new list copied by ToList from the configured
	/// achievement ids; with one or more chosen, it returns null.
	/// </summary>
	public List<string> UnlockAchievementsParams(List<string> chosenArguments)
	{
		if (chosenArguments.Count == 0)
			return UserGameCenter.Instance.lastConfigUsed.Achievements.ToList();
		else
			return null;
	}

	public void UnlockAchievements(object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleGameCenter] UnlockAchievements");
		UserGameCenter.Instance.UnlockAchievements(args[0].ToString());
	}
	
	public List<string> ReadLeaderboardParams(List<string> chosenArguments)
	{
		if (chosenArguments.Count == 0)
			return UserGameCenter.Instance.lastConfigUsed.Leaderboards.ToList();
		else
			return null;
	}

	/// <summary>
	/// Requests a ranking page with count 10 and a default RankingReaderFilter. On Success it walks
	/// indices 0 to PageSize-1 (a PageSize of 7 reads rows 0 through 6). It logs each row GetRow
	/// fills and an error for each index it refuses. Any other result logs a single error.
	/// </summary>
	public void ReadLeaderboard(object[] args)
	{		
		string leaderboardID = args[0].ToString();
		
		UserGameCenter.Instance.ReadRankingPage(leaderboardID, new RankingReaderFilter(), 10, (result, page) =>
        {
			ValbezoDebug.Log("[DebugConsoleGameCenter] ReadRankingPage completed. Result=" + result);
			if (result == EUserGameCenterResult.Success)
			{
				ValbezoDebug.Log("[DebugConsoleGameCenter] Page size=" + page.PageSize + ", leaderboard size=" + page.LeaderboardTotalSize);
				for (int i = 0; i < page.PageSize; i++)
				{
					RankingRow row;
					if (page.GetRow(i, out row))
					{
						ValbezoDebug.Log("[DebugConsoleGameCenter] Rank=" + row.rank + ", rating=" + row.rating + ", username=" + row.username);
					}
					else
					{
						ValbezoDebug.LogError("[DebugConsoleGameCenter] Could not retrieve row " + i);
					}
				}
			}
			else
				ValbezoDebug.LogError("[DebugConsoleGameCenter] ReadRankingPage failed.");
		});
	}

	/// <summary>
	/// Offers the same configured achievement ids as UnlockAchievementsParams, here for choosing
	/// which achievement to query.
	/// </summary>
	public List<string> IsAchievementUnlockedParams(List<string> chosenArguments)
	{
		if (chosenArguments.Count == 0)
			return UserGameCenter.Instance.lastConfigUsed.Achievements.ToList();
		else
			return null;
	}

	public void IsAchievementUnlocked(object[] args)
	{
		bool result = UserGameCenter.Instance.IsAchievementUnlocked(args[0].ToString());
		ValbezoDebug.Log("[DebugConsoleGameCenter] IsAchievementUnlocked for " + args[0].ToString() + " returned: " + result);
	}

	/// <summary>
	/// Offers configured leaderboard ids for the first argument only; the count in args[1] is never
	/// offered, because any chosen argument yields null.
	/// </summary>
	public List<string> SubmitRankingParams(List<string> chosenArguments)
	{
		if (chosenArguments.Count == 0)
			return UserGameCenter.Instance.lastConfigUsed.Leaderboards.ToList();
		else
			return null;
	}

	/// <summary>
	/// Submits the fixed score 9999 to leaderboard args[0] as many times as args[1] parses to, each
	/// with its own logging callback. For example, "3" gives three submissions and three result
	/// lines. A count of zero or less submits nothing, and a non-numeric count throws
	/// FormatException before the first submission.
	/// </summary>
	public void SubmitRanking(object[] args)
	{
		string leaderboardID = args[0].ToString();
		int numToSubmit = int.Parse(args[1].ToString());
		ValbezoDebug.Log("[DebugConsoleGameCenter] SubmitRanking will add " + numToSubmit + " highscores to leaderboardID=" + leaderboardID);
		for (int i = 0; i < numToSubmit; i++)
		{
			UserGameCenter.Instance.SubmitRanking(leaderboardID, 9999L, (result) =>{ ValbezoDebug.Log("SetHighScore returned: " + result); });
		}
	}
}
