// Stand-in for Google Play Games' PlayGamesPlatform: the default local platform (UnityEngine.SocialPlatforms.Local),
// so its local user signs in the settings' player on a later frame and reports are recorded in Reports.
// Activate makes the one instance Social.Active; ShowLeaderboardUI(id) counts in LeaderboardsShown and keeps the id.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform s_instance;

		public static bool DebugLogEnabled;

		/// <summary>The board the last ShowLeaderboardUI(id) asked for.</summary>
		public string LastLeaderboardShown;

		public static PlayGamesPlatform Activate()
		{
			if (s_instance == null)
			{
				s_instance = new PlayGamesPlatform();
			}
			Social.Active = s_instance;
			return s_instance;
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			LastLeaderboardShown = leaderboardId;
			ShowLeaderboardUI();
		}

		internal static void ResetStandIn()
		{
			s_instance = null;
			DebugLogEnabled = false;
		}
	}
}
