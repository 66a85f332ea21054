// Stand-in for the MoPub plug-in's Android event manager: the static events the ads stand-in
// (MoPubAndroid) raises on a later frame, each with the ad unit concerned (the reward amount for
// onRewardedVideoCompletedEvent).
using System;

/// <summary>
/// Each Raise method passes its value to the matching event's subscribers and does nothing when
/// none are attached; ResetStandIn detaches the subscribers of all sixteen events.
/// </summary>
public static class MoPubAndroidManager
{
	// Events the stand-in never raises are still cleared by ResetStandIn (hence CS0414).
#pragma warning disable CS0414
	public static event Action<string> onAdLoadedEvent;
	/// <summary>
	/// This stub never raises a load failure, click, expand or collapse, unlike the MoPub plug-in,
	/// which reports ads that fail to fill through these failure events.
	/// </summary>
	public static event Action<string> onAdFailedEvent;
	public static event Action<string> onAdClickedEvent;
	public static event Action<string> onAdExpandedEvent;
	public static event Action<string> onAdCollapsedEvent;
	public static event Action<string> onInterstitialLoadedEvent;
	public static event Action<string> onInterstitialFailedEvent;
	public static event Action<string> onInterstitialShownEvent;
	public static event Action<string> onInterstitialClickedEvent;
	public static event Action<string> onInterstitialDismissedEvent;
	public static event Action<string> onRewardedVideoLoadSuccessEvent;
	public static event Action<string> onRewardedVideoLoadFailureEvent;
	public static event Action<string> onRewardedVideoStartedEvent;
	public static event Action<string> onRewardedVideoPlaybackErrorEvent;
	public static event Action<string> onRewardedVideoClosedEvent;
	public static event Action<string> onRewardedVideoCompletedEvent;
#pragma warning restore CS0414

	internal static void ResetStandIn()
	{
		onAdLoadedEvent = null;
		onAdFailedEvent = null;
		onAdClickedEvent = null;
		onAdExpandedEvent = null;
		onAdCollapsedEvent = null;
		onInterstitialLoadedEvent = null;
		onInterstitialFailedEvent = null;
		onInterstitialShownEvent = null;
		onInterstitialClickedEvent = null;
		onInterstitialDismissedEvent = null;
		onRewardedVideoLoadSuccessEvent = null;
		onRewardedVideoLoadFailureEvent = null;
		onRewardedVideoStartedEvent = null;
		onRewardedVideoPlaybackErrorEvent = null;
		onRewardedVideoClosedEvent = null;
		onRewardedVideoCompletedEvent = null;
	}

	internal static void RaiseAdLoaded(string adUnit) { Raise(onAdLoadedEvent, adUnit); }
	internal static void RaiseInterstitialLoaded(string adUnit) { Raise(onInterstitialLoadedEvent, adUnit); }
	internal static void RaiseInterstitialShown(string adUnit) { Raise(onInterstitialShownEvent, adUnit); }
	internal static void RaiseInterstitialDismissed(string adUnit) { Raise(onInterstitialDismissedEvent, adUnit); }
	internal static void RaiseRewardedVideoLoaded(string adUnit) { Raise(onRewardedVideoLoadSuccessEvent, adUnit); }
	internal static void RaiseRewardedVideoStarted(string adUnit) { Raise(onRewardedVideoStartedEvent, adUnit); }
	internal static void RaiseRewardedVideoPlaybackError(string adUnit) { Raise(onRewardedVideoPlaybackErrorEvent, adUnit); }
	internal static void RaiseRewardedVideoCompleted(string reward) { Raise(onRewardedVideoCompletedEvent, reward); }
	internal static void RaiseRewardedVideoClosed(string adUnit) { Raise(onRewardedVideoClosedEvent, adUnit); }

	static void Raise(Action<string> handler, string value)
	{
		if (handler != null)
		{
			handler(value);
		}
	}
}
