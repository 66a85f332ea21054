/*
 * Drives the plug-ins' sample screens and listeners through Play and its Host. It checks each
 * result in Engine.Log or in the state that TwitterSNS, MoPubAndroid and NativeNotification
 * expose. Logged is the shared check: it searches every logged line for a fragment, and most steps
 * wait up to 2 seconds for one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The plug-ins' own screens and listeners: the Twitter test screen, the notification
/// listener and the ad sample script.</summary>
public class PluginTests
{
	static bool Logged(string text)
	{
		return Engine.Log.Any(l => l.Contains(text));
	}

	[Fact]
	public void TheTwitterTestScreensButtonsGoThroughTheStandInAndTheListenerLogsEachResult()
	{
		// The player id 42 given here comes back in the user-info log line.
		using (Play play = new Play(player: "42").Start("TwitterSNSTest"))
		{
			play.Wait(0.1f);
			Assert.Contains("Login", Engine.GuiButtons);
			// Each step pairs an OnGUI button label with the log fragment its result must produce.
			// The order matters, since posting with a link comes after logout and is expected to
			// fail.
			string[][] steps =
			{
				new[] { "Login", "OnUserInfoArrived Fired. id -> 42" },
				new[] { "Post Message\n(Without Link)", "OnMessagePosted() Fired." },
				new[] { "Post ScreenShot", "OnScreenShotPosted() Fired." },
				new[] { "Follow User", "OnUserFollowed() Fired. userScreenName: neatplug" },
				new[] { "Is User Logged In?", "IsUserLoggedIn(): True" },
				new[] { "Logout", "OnUserLoggedOut() Fired." },
				new[] { "Post Message\n(With Link)", "OnFailedToPostMessage() Fired." },
			};
			foreach (string[] step in steps)
			{
				play.Host.Gui(step[0]);
				play.WaitFor(() => Logged(step[1]), 2.0f);
			}
			Assert.True(Logged("OnUserLoggedIn() Fired."));
			// Only the message without a link is posted, and its first 23 characters are exactly
			// "This is a test message.".
			Assert.Equal(new[] { "This is a test message." }, TwitterSNS.PostedMessages.Select(m => m.Substring(0, 23)));

			// Back on this screen is expected to quit the app.
			play.Host.Back();
			Assert.True(play.Host.Quit);
		}
	}

	[Fact]
	public void TheNotificationListenerStaysAcrossScenesAndHearsATappedNotification()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.OpenPack(236, 0);
			// Exactly one listener exists once the puzzle has opened.
			Assert.Single(Object.FindObjectsOfType(typeof(NativeNotificationListener)));
			play.Host.Pause();
			// Pausing schedules the reminders, and tapping the first one delivers it to the
			// listener.
			NativeNotificationAgent.Tap(NativeNotification.ScheduledNotifications[0]);
			play.Wait(0.1f);
			// The delivered notification is logged with 3 fields, and its title is logged as well.
			Assert.True(Logged("NativeNotificationListener::OnNotificationClicked fired. notification.fields -> 3"));
			Assert.True(Logged("notification[\"title\"] -> Tile Match"));
		}
	}

	[Fact]
	public void TheAdSampleScriptsBannerInterstitialAndVideoCallsReachTheStandIn()
	{
		using (Play play = new Play().StartAfterTutorial())
		{
			play.WaitFor(() => play.Scene == "PackStore");
			AdManagerScript ads = AdManagerScript.Instance;
			ads.showBanner();
			play.WaitFor(() => Logged("Banner Loaded: YOUR_BANNER_AD_UNIT_ID_ANDROID_PHONE"), 2.0f);
			Assert.True(MoPubAndroid.BannerVisible);
			ads.loadInterstitial();
			play.WaitFor(() => Logged("Static Interstitial Loaded."), 2.0f);
			ads.showInterstitial();
			play.WaitFor(() => Logged("Static Interstitial Shown."), 2.0f);
			ads.loadVideoInterstitial();
			play.WaitFor(() => Logged("Video Interstitial Loaded."), 2.0f);
			ads.showVideoInterstitial();
			play.WaitFor(() => Logged("Video Interstitial Shown."), 2.0f);
			ads.loadRewardedVideoInterstitial();
			play.WaitFor(() => Logged("Rewarded Video Load Successful"), 2.0f);
			ads.showRewardedVideo();
			play.WaitFor(() => Logged("Rewarded Video Completed"), 2.0f);
			ads.destroyBanner();
			Assert.False(MoPubAndroid.BannerVisible);
		}
	}
}
