// Stand-in for the TwitterSNS plug-in: Login signs in the local player of the settings
// (StandIn.Settings.SocialPlayerId / SocialPlayerName; an empty id fails) and the player's info
// arrives a frame after. Posts, images, screenshots and follows are recorded and answered when
// logged in, and answered with the failure events when not. Every answer comes on a later frame
// through TwitterSNSAgent.
using System.Collections.Generic;
using UnityEngine;

public class TwitterUserInfo
{
	public string id;
	public string screenName;
}

public class TwitterTimelineStatus
{
	public string id;
	public string dateCreated;
	public string text;
}

public class TwitterSNS
{
	const string NotLoggedIn = "The user is not logged in to Twitter";

	static TwitterSNS s_instance;
	static bool s_loggedIn;

	// The stand-in's record, in order, of what went out while logged in: message texts (a link
	// follows the text after a space), screenshot descriptions, image descriptions, followed screen names.
	public static readonly List<string> PostedMessages = new List<string>();
	public static readonly List<string> PostedScreenShots = new List<string>();
	public static readonly List<string> PostedImages = new List<string>();
	public static readonly List<string> FollowedUsers = new List<string>();

	internal static void ResetStandIn()
	{
		s_instance = null;
		s_loggedIn = false;
		PostedMessages.Clear();
		PostedScreenShots.Clear();
		PostedImages.Clear();
		FollowedUsers.Clear();
	}

	public static TwitterSNS Instance()
	{
		if (s_instance == null)
		{
			s_instance = new TwitterSNS();
		}
		return s_instance;
	}

	public bool IsUserLoggedIn()
	{
		return s_loggedIn;
	}

	public void Login()
	{
		Engine.Later(() =>
		{
			string id = StandIn.Settings.SocialPlayerId;
			if (string.IsNullOrEmpty(id))
			{
				s_loggedIn = false;
				TwitterSNSAgent.RaiseUserFailedToLogIn("No Twitter account is signed in on this device");
				return;
			}
			s_loggedIn = true;
			TwitterUserInfo info = new TwitterUserInfo();
			info.id = id;
			info.screenName = StandIn.Settings.SocialPlayerName;
			TwitterSNSAgent.RaiseUserLoggedIn();
			Engine.Later(() => TwitterSNSAgent.RaiseUserInfoArrived(info));
		});
	}

	public void Logout()
	{
		Engine.Later(() =>
		{
			s_loggedIn = false;
			TwitterSNSAgent.RaiseUserLoggedOut();
		});
	}

	public void PostMessage(string message)
	{
		PostMessage(message, null);
	}

	public void PostMessage(string message, string link)
	{
		if (!s_loggedIn)
		{
			Engine.Later(() => TwitterSNSAgent.RaiseFailedToPostMessage(NotLoggedIn));
			return;
		}
		PostedMessages.Add(string.IsNullOrEmpty(link) ? message : message + " " + link);
		Engine.Later(TwitterSNSAgent.RaiseMessagePosted);
	}

	public void PostScreenShot(string description)
	{
		if (!s_loggedIn)
		{
			Engine.Later(() => TwitterSNSAgent.RaiseFailedToPostScreenShot(NotLoggedIn));
			return;
		}
		PostedScreenShots.Add(description);
		Engine.Later(TwitterSNSAgent.RaiseScreenShotPosted);
	}

	public void PostImage(byte[] image, string description)
	{
		if (!s_loggedIn || image == null || image.Length == 0)
		{
			string error = s_loggedIn ? "No image to post" : NotLoggedIn;
			Engine.Later(() => TwitterSNSAgent.RaiseFailedToPostImage(error));
			return;
		}
		PostedImages.Add(description);
		Engine.Later(TwitterSNSAgent.RaiseImagePosted);
	}

	public void FollowUser(string screenName)
	{
		if (!s_loggedIn)
		{
			Engine.Later(() => TwitterSNSAgent.RaiseFailedToFollowUser(screenName, NotLoggedIn));
			return;
		}
		FollowedUsers.Add(screenName);
		Engine.Later(() => TwitterSNSAgent.RaiseUserFollowed(screenName));
	}
}
