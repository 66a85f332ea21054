// Stand-in for GameCircle's AGSClient: Init signs in the settings' local player (GameCircleSocial.Instance)
// and answers on a later frame with ServiceReadyEvent, or ServiceNotReadyEvent(error) when the id is empty.
// The service stays ready from a successful init until ResetStandIn. SetPopUpEnabled is recorded.
using System;

public static class AGSClient
{
	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	static bool s_ready;

	/// <summary>The last value given to SetPopUpEnabled (false until then).</summary>
	public static bool PopUpEnabled { get; private set; }

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		GameCircleSocial.Instance.localUser.Authenticate(ok =>
		{
			if (ok)
			{
				s_ready = true;
				if (ServiceReadyEvent != null)
				{
					ServiceReadyEvent();
				}
				AGSPlayerClient.SignedIn();
			}
			else if (ServiceNotReadyEvent != null)
			{
				ServiceNotReadyEvent("No player is signed in to GameCircle");
			}
		});
	}

	public static bool IsServiceReady()
	{
		return s_ready;
	}

	public static void SetPopUpEnabled(bool enabled)
	{
		PopUpEnabled = enabled;
	}

	internal static void ResetStandIn()
	{
		ServiceReadyEvent = null;
		ServiceNotReadyEvent = null;
		s_ready = false;
		PopUpEnabled = false;
	}
}
