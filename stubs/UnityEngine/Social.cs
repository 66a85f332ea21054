// Stand-in for Unity's Social API and its default local platform: the local player that the settings
// name signs in (an empty setting fails), with the settings' picture as its image; scores and
// achievements are recorded and answered.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get
			{
				if (s_active == null)
				{
					s_active = new Local();
				}
				return s_active;
			}
			set { s_active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public class LocalUser : ILocalUser
	{
		string m_id = string.Empty;
		string m_name = string.Empty;
		Texture2D m_image;
		bool m_authenticated;

		public string userName { get { return m_name; } }
		public string id { get { return m_id; } }
		public Texture2D image { get { return m_image; } }
		public bool authenticated { get { return m_authenticated; } }

		/// <summary>Answers on the next frame: signed in as the settings' local player, with the settings'
		/// picture loaded (if any), or failed.</summary>
		public void Authenticate(Action<bool> callback)
		{
			Engine.Later(() =>
			{
				m_id = StandIn.Settings.SocialPlayerId;
				m_name = StandIn.Settings.SocialPlayerName;
				m_authenticated = !string.IsNullOrEmpty(m_id);
				m_image = m_authenticated ? LoadPicture(StandIn.Settings.PlayerPictureAddress) : null;
				if (callback != null)
				{
					callback(m_authenticated);
				}
			});
		}

		static Texture2D LoadPicture(string address)
		{
			if (address == null)
			{
				return null;
			}
			WWW www = new WWW(address);
			while (!www.isDone)
			{
				System.Threading.Thread.Sleep(1);
			}
			return www.texture;
		}
	}

	/// <summary>The default platform; the other sign-in stand-ins build on it.</summary>
	public class Local : ISocialPlatform
	{
		readonly LocalUser m_user = new LocalUser();

		/// <summary>What was reported, in order: "score board value" and "achievement id progress".</summary>
		public readonly List<string> Reports = new List<string>();
		public int AchievementsShown;
		public int LeaderboardsShown;

		public ILocalUser localUser
		{
			get { return m_user; }
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Answer("score " + board + " " + score, callback);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Answer("achievement " + achievementID + " " + progress, callback);
		}

		void Answer(string report, Action<bool> callback)
		{
			bool ok = m_user.authenticated;
			if (ok)
			{
				Reports.Add(report);
			}
			Engine.Later(() =>
			{
				if (callback != null)
				{
					callback(ok);
				}
			});
		}

		public void ShowAchievementsUI()
		{
			AchievementsShown++;
		}

		public void ShowLeaderboardUI()
		{
			LeaderboardsShown++;
		}
	}
}
