// Stand-in for GameCircle's AGSLeaderboardsClient and AGSAchievementsClient. SubmitScore is recorded on
// GameCircleSocial.Instance (Reports, "score board value") and answers on a later frame with
// SubmitScoreSucceededEvent, or SubmitScoreFailedEvent when the service is not ready or nobody is signed in;
// ShowLeaderboardsOverlay counts in GameCircleSocial.Instance.LeaderboardsShown. Achievement events are never fired.
using System;

public static class AGSLeaderboardsClient
{
	public static event Action<string> SubmitScoreSucceededEvent;
	public static event Action<string, string> SubmitScoreFailedEvent;

	public static void SubmitScore(string leaderboardId, long score, int userData)
	{
		if (!AGSClient.IsServiceReady())
		{
			UnityEngine.Engine.Later(() => Failed(leaderboardId, "The GameCircle service is not ready"));
			return;
		}
		GameCircleSocial.Instance.ReportScore(score, leaderboardId, ok =>
		{
			if (!ok)
			{
				Failed(leaderboardId, "No player is signed in to GameCircle");
			}
			else if (SubmitScoreSucceededEvent != null)
			{
				SubmitScoreSucceededEvent(leaderboardId);
			}
		});
	}

	static void Failed(string leaderboardId, string error)
	{
		if (SubmitScoreFailedEvent != null)
		{
			SubmitScoreFailedEvent(leaderboardId, error);
		}
	}

	public static void ShowLeaderboardsOverlay()
	{
		GameCircleSocial.Instance.ShowLeaderboardUI();
	}

	internal static void ResetStandIn()
	{
		SubmitScoreSucceededEvent = null;
		SubmitScoreFailedEvent = null;
	}
}

public static class AGSAchievementsClient
{
#pragma warning disable CS0414 // never fired: achievements go through Social.ReportProgress
	public static event Action<string> UpdateAchievementSucceededEvent;
	public static event Action<string, string> UpdateAchievementFailedEvent;
#pragma warning restore CS0414

	internal static void ResetStandIn()
	{
		UpdateAchievementSucceededEvent = null;
		UpdateAchievementFailedEvent = null;
	}
}
