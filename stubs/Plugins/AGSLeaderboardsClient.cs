// Stand-in for the Amazon GameCircle SDK's AGSLeaderboardsClient (the GameCircle service is not available here).
using System;
using UnityEngine;

public class AGSLeaderboardsClient
{
	private const string NOT_AVAILABLE = "GameCircle service not available";

	public static event Action<string, string> SubmitScoreFailedEvent;
	public static event Action<string> SubmitScoreSucceededEvent;

	public static void SubmitScore(string leaderboardId, long score)
	{
		GameCircleManager.Answer(delegate()
		{
			if (SubmitScoreFailedEvent != null)
			{
				SubmitScoreFailedEvent(leaderboardId, NOT_AVAILABLE);
			}
		});
	}

	public static void ShowLeaderboardsOverlay()
	{
		Debug.LogWarning("[AGSLeaderboardsClient] " + NOT_AVAILABLE + ": no leaderboards overlay.");
	}
}
