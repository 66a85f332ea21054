// Stand-in for the TwitterSNS plug-in's agent: keeps the game's listener object alive across scene
// loads and carries the static events the Twitter stand-in (TwitterSNS) raises on a later frame.
// The timeline and user-info failure events are never raised (nothing asks for a timeline).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TwitterSNSAgent
{
	// Events the stand-in never raises are still cleared by ResetStandIn (hence CS0414).
#pragma warning disable CS0414
	public static event Action OnUserLoggedIn;
	public static event Action<string> OnUserFailedToLogIn;
	public static event Action OnUserLoggedOut;
	public static event Action OnScreenShotPosted;
	public static event Action<string> OnFailedToPostScreenShot;
	public static event Action OnMessagePosted;
	public static event Action<string> OnFailedToPostMessage;
	public static event Action<TwitterUserInfo> OnUserInfoArrived;
	public static event Action<string> OnFailedToGetUserInfo;
	public static event Action<List<TwitterTimelineStatus>> OnUserTimelineDataArrived;
	public static event Action<string> OnFailedToGetUserTimelineData;
	public static event Action OnImagePosted;
	public static event Action<string> OnFailedToPostImage;
	public static event Action<string> OnUserFollowed;
	public static event Action<string, string> OnFailedToFollowUser;
#pragma warning restore CS0414

	static GameObject s_kept;

	internal static void ResetStandIn()
	{
		OnUserLoggedIn = null;
		OnUserFailedToLogIn = null;
		OnUserLoggedOut = null;
		OnScreenShotPosted = null;
		OnFailedToPostScreenShot = null;
		OnMessagePosted = null;
		OnFailedToPostMessage = null;
		OnUserInfoArrived = null;
		OnFailedToGetUserInfo = null;
		OnUserTimelineDataArrived = null;
		OnFailedToGetUserTimelineData = null;
		OnImagePosted = null;
		OnFailedToPostImage = null;
		OnUserFollowed = null;
		OnFailedToFollowUser = null;
		s_kept = null;
	}

	/// <summary>Keeps the first listener object across scene loads; a later one is destroyed.</summary>
	public static void RetainGameObject(ref bool instanceFound, GameObject go, GameObject[] alsoRetain)
	{
		StandIn.PluginObject.Retain(ref s_kept, ref instanceFound, go, alsoRetain);
	}

	internal static void RaiseUserLoggedIn() { Raise(OnUserLoggedIn); }
	internal static void RaiseUserFailedToLogIn(string error) { Raise(OnUserFailedToLogIn, error); }
	internal static void RaiseUserLoggedOut() { Raise(OnUserLoggedOut); }
	internal static void RaiseUserInfoArrived(TwitterUserInfo info) { Raise(OnUserInfoArrived, info); }
	internal static void RaiseMessagePosted() { Raise(OnMessagePosted); }
	internal static void RaiseFailedToPostMessage(string error) { Raise(OnFailedToPostMessage, error); }
	internal static void RaiseScreenShotPosted() { Raise(OnScreenShotPosted); }
	internal static void RaiseFailedToPostScreenShot(string error) { Raise(OnFailedToPostScreenShot, error); }
	internal static void RaiseImagePosted() { Raise(OnImagePosted); }
	internal static void RaiseFailedToPostImage(string error) { Raise(OnFailedToPostImage, error); }
	internal static void RaiseUserFollowed(string screenName) { Raise(OnUserFollowed, screenName); }

	internal static void RaiseFailedToFollowUser(string screenName, string error)
	{
		Action<string, string> handler = OnFailedToFollowUser;
		if (handler != null)
		{
			handler(screenName, error);
		}
	}

	static void Raise(Action handler)
	{
		if (handler != null)
		{
			handler();
		}
	}

	static void Raise<T>(Action<T> handler, T value)
	{
		if (handler != null)
		{
			handler(value);
		}
	}
}
