// Stand-in settings: what a device and the outside services would supply, read from the environment
// (see README.md, "Settings"). The host or a test may set them before the game starts.
using System;
using System.IO;

namespace StandIn
{
	public static class Settings
	{
		/// <summary>Application.persistentDataPath (GAME_DATA_DIR).</summary>
		public static string PersistentDataPath;
		/// <summary>The folder the Parse stand-in keeps its classes, config and files in (PARSE_DATA_DIR);
		/// none means the server cannot be reached (every call fails, as offline).</summary>
		public static string ParseDataPath;
		/// <summary>The local player every sign-in stand-in signs in (SOCIAL_PLAYER_ID, SOCIAL_PLAYER_NAME); empty fails.</summary>
		public static string SocialPlayerId;
		public static string SocialPlayerName;
		/// <summary>Application.systemLanguage (DEVICE_LANGUAGE, a SystemLanguage name).</summary>
		public static string DeviceLanguage;
		/// <summary>SystemInfo.deviceUniqueIdentifier (DEVICE_ID).</summary>
		public static string DeviceId;

		static Settings()
		{
			Load();
		}

		public static void Load()
		{
			string run = Path.Combine(Directory.GetCurrentDirectory(), "run");
			PersistentDataPath = Read("GAME_DATA_DIR", Path.Combine(run, "data"));
			ParseDataPath = Read("PARSE_DATA_DIR", null);
			SocialPlayerId = Read("SOCIAL_PLAYER_ID", string.Empty);
			SocialPlayerName = Read("SOCIAL_PLAYER_NAME", string.Empty);
			DeviceLanguage = Read("DEVICE_LANGUAGE", "English");
			DeviceId = Read("DEVICE_ID", "device-0001");
		}

		/// <summary>Drops what the stand-ins hold in memory, as when the app starts again.</summary>
		internal static void ResetStandIns()
		{
			PreviewLabs.PlayerPrefs.ResetStandIn();
			Parse.ParseUser.ResetStandIn();
			AGSClient.ResetStandIn();
			AGSPlayerClient.ResetStandIn();
			AGSLeaderboardsClient.ResetStandIn();
			AGSAchievementsClient.ResetStandIn();
			GameCircleSocial.ResetStandIn();
			GooglePlayGames.PlayGamesPlatform.ResetStandIn();
			OnePF.OpenIAB.ResetStandIn();
			OpenIABEventManager.ResetStandIn();
			MoPubAndroid.ResetStandIn();
			MoPubAndroidManager.ResetStandIn();
			NativeNotification.ResetStandIn();
			NativeNotificationAgent.ResetStandIn();
			TwitterSNS.ResetStandIn();
			TwitterSNSAgent.ResetStandIn();
			Facebook.Unity.FB.ResetStandIn();
		}

		static string Read(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return value ?? fallback;
		}
	}
}
