// Stand-in for the Amazon GameCircle SDK's AGSAchievementsClient (the GameCircle service is not available here).
using System;
using UnityEngine;

public class AGSAchievementsClient
{
	private const string NOT_AVAILABLE = "GameCircle service not available";

	public static event Action<string, string> UpdateAchievementFailedEvent;

	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		GameCircleManager.Answer(delegate()
		{
			if (UpdateAchievementFailedEvent != null)
			{
				UpdateAchievementFailedEvent(achievementId, NOT_AVAILABLE);
			}
		});
	}

	public static void ShowAchievementsOverlay()
	{
		Debug.LogWarning("[AGSAchievementsClient] " + NOT_AVAILABLE + ": no achievements overlay.");
	}
}
