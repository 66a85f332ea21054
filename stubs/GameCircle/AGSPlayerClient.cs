// Stand-in for GameCircle's AGSPlayerClient and its responses: RequestLocalPlayer answers on a later frame
// with the signed-in player (alias = name, playerId = id, avatarUrl = the settings' picture address, if any)
// or an error response when nobody is signed in. Sign-in fires OnSignedInStateChangedEvent(true); the
// friends events are never fired.
using System;

public class AGSPlayer
{
	public readonly string alias;
	public readonly string playerId;
	public readonly string avatarUrl;

	internal AGSPlayer(string alias, string playerId, string avatarUrl)
	{
		this.alias = alias;
		this.playerId = playerId;
		this.avatarUrl = avatarUrl;
	}
}

public class AGSRequestPlayerResponse
{
	public readonly AGSPlayer player;
	public readonly string error;

	internal AGSRequestPlayerResponse(AGSPlayer player, string error)
	{
		this.player = player;
		this.error = error;
	}

	public bool IsError()
	{
		return !string.IsNullOrEmpty(error);
	}
}

public class AGSRequestFriendIdsResponse
{
}

public class AGSRequestBatchFriendsResponse
{
}

public static class AGSPlayerClient
{
	public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;
	public static event Action<bool> OnSignedInStateChangedEvent;
#pragma warning disable CS0414 // never fired: the stand-in has no friends
	public static event Action<AGSRequestFriendIdsResponse> RequestFriendIdsCompleted;
	public static event Action<AGSRequestBatchFriendsResponse> RequestBatchFriendsCompleted;
#pragma warning restore CS0414

	public static void RequestLocalPlayer(int userData)
	{
		UnityEngine.Engine.Later(() =>
		{
			UnityEngine.SocialPlatforms.ILocalUser user = GameCircleSocial.Instance.localUser;
			AGSRequestPlayerResponse response;
			if (AGSClient.IsServiceReady() && user.authenticated)
			{
				response = new AGSRequestPlayerResponse(new AGSPlayer(user.userName, user.id, StandIn.Settings.PlayerPictureAddress), null);
			}
			else
			{
				response = new AGSRequestPlayerResponse(null, "No player is signed in to GameCircle");
			}
			if (RequestLocalPlayerCompleted != null)
			{
				RequestLocalPlayerCompleted(response);
			}
		});
	}

	/// <summary>Called by AGSClient when its init signs the player in.</summary>
	internal static void SignedIn()
	{
		if (OnSignedInStateChangedEvent != null)
		{
			OnSignedInStateChangedEvent(true);
		}
	}

	internal static void ResetStandIn()
	{
		RequestLocalPlayerCompleted = null;
		RequestFriendIdsCompleted = null;
		OnSignedInStateChangedEvent = null;
		RequestBatchFriendsCompleted = null;
	}
}
