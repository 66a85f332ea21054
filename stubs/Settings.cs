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
		/// <summary>The local player's picture (SOCIAL_PLAYER_PICTURE): a PNG file or an address; none, no picture.</summary>
		public static string SocialPlayerPicture;
		/// <summary>The folder the Facebook stand-in keeps the app's users and their scores in (FACEBOOK_DATA_DIR);
		/// none keeps them in memory for the run.</summary>
		public static string FacebookDataPath;
		/// <summary>The store the build is for (BUILD_STORE: Google or Amazon), which sets the scenes' providers and keys.</summary>
		public static string BuildStore;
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
			SocialPlayerPicture = Read("SOCIAL_PLAYER_PICTURE", null);
			FacebookDataPath = Read("FACEBOOK_DATA_DIR", null);
			BuildStore = Read("BUILD_STORE", "Google");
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

		/// <summary>A picture's address: an address as it is, a file by its file:// address (relative to the
		/// folder); null for none.</summary>
		internal static string PictureAddress(string picture, string folder)
		{
			if (string.IsNullOrEmpty(picture))
			{
				return null;
			}
			Uri uri;
			if (!Uri.TryCreate(picture, UriKind.Absolute, out uri))
			{
				uri = new Uri(Path.GetFullPath(Path.Combine(folder, picture)));
			}
			return uri.AbsoluteUri;
		}

		/// <summary>The local player's picture address (SocialPlayerPicture), or null.</summary>
		internal static string PlayerPictureAddress
		{
			get { return PictureAddress(SocialPlayerPicture, Directory.GetCurrentDirectory()); }
		}

		static string Read(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return value ?? fallback;
		}
	}
}
