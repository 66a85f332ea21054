// Stand-in for the GameCircle Social platform: the default local platform (UnityEngine.SocialPlatforms.Local),
// one shared Instance. AGSClient.Init signs its local user in; Social reports, GameCircle score submissions
// and the leaderboard overlay are recorded on it (Reports, AchievementsShown, LeaderboardsShown).
using UnityEngine.SocialPlatforms;

public class GameCircleSocial : Local
{
	static GameCircleSocial s_instance;

	public static GameCircleSocial Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameCircleSocial();
			}
			return s_instance;
		}
	}

	internal static void ResetStandIn()
	{
		s_instance = null;
	}
}
