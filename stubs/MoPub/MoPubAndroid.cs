// Stand-in for the MoPub ads plug-in (Android): every request fills. Interstitial, video interstitial
// and rewarded video requests report loaded with their ad unit on a later frame; showing a loaded
// interstitial reports it shown, then dismissed a frame after; a rewarded video reports started, then
// completed and closed; a banner reports loaded. The ad state is the device's, shared by all instances.
using System.Collections.Generic;
using UnityEngine;

public enum MoPubAdPlacement
{
	BottomCenter
}

public class MoPubAndroid
{
	// The stand-in's record: every ad unit requested (banners, interstitials, videos, rewarded videos,
	// in order), whether a banner is on screen and its ad unit (null when none), and how many
	// interstitials (static or video) were shown.
	public static readonly List<string> RequestedAdUnits = new List<string>();
	public static bool BannerVisible;
	public static string BannerAdUnit;
	public static int InterstitialsShown;

	// Loaded ads waiting to be shown (null when none).
	static string s_interstitial;
	static string s_video;
	static string s_rewarded;

	internal static void ResetStandIn()
	{
		RequestedAdUnits.Clear();
		BannerVisible = false;
		BannerAdUnit = null;
		InterstitialsShown = 0;
		s_interstitial = null;
		s_video = null;
		s_rewarded = null;
	}

	public void reportApplicationOpen()
	{
	}

	public void initialiseRewardedVideoAd()
	{
	}

	public void createBanner(string adUnit, MoPubAdPlacement placement)
	{
		RequestedAdUnits.Add(adUnit);
		BannerAdUnit = adUnit;
		BannerVisible = true;
		Engine.Later(() => MoPubAndroidManager.RaiseAdLoaded(adUnit));
	}

	public void hideBanner(bool hide)
	{
		BannerVisible = !hide && BannerAdUnit != null;
	}

	public void destroyBanner()
	{
		BannerAdUnit = null;
		BannerVisible = false;
	}

	public void requestInterstitalAd(string adUnit)
	{
		RequestedAdUnits.Add(adUnit);
		Engine.Later(() =>
		{
			s_interstitial = adUnit ?? string.Empty;
			MoPubAndroidManager.RaiseInterstitialLoaded(adUnit);
		});
	}

	public bool isInterstitalAdReady()
	{
		return s_interstitial != null;
	}

	public void showInterstitalAd()
	{
		string adUnit = s_interstitial;
		s_interstitial = null;
		Show(adUnit);
	}

	public void requestVideoInterstitalAd(string adUnit)
	{
		RequestedAdUnits.Add(adUnit);
		Engine.Later(() =>
		{
			s_video = adUnit ?? string.Empty;
			MoPubAndroidManager.RaiseInterstitialLoaded(adUnit);
		});
	}

	public bool isVideoInterstitalAdReady()
	{
		return s_video != null;
	}

	public void showVideoInterstitalAd()
	{
		string adUnit = s_video;
		s_video = null;
		Show(adUnit);
	}

	public void loadRewardedVideoAd(string adUnit)
	{
		RequestedAdUnits.Add(adUnit);
		Engine.Later(() =>
		{
			s_rewarded = adUnit ?? string.Empty;
			MoPubAndroidManager.RaiseRewardedVideoLoaded(adUnit);
		});
	}

	/// <summary>Plays the loaded rewarded video: started, then completed (reward "1") and closed on the next frame.</summary>
	public void showRewardedVideoAd(string adUnit)
	{
		if (s_rewarded == null || s_rewarded != (adUnit ?? string.Empty))
		{
			Engine.Later(() => MoPubAndroidManager.RaiseRewardedVideoPlaybackError(adUnit));
			return;
		}
		s_rewarded = null;
		Engine.Later(() =>
		{
			MoPubAndroidManager.RaiseRewardedVideoStarted(adUnit);
			Engine.Later(() =>
			{
				MoPubAndroidManager.RaiseRewardedVideoCompleted("1");
				MoPubAndroidManager.RaiseRewardedVideoClosed(adUnit);
			});
		});
	}

	// Shows a loaded interstitial: shown on the next frame, dismissed on the one after. Nothing is
	// shown when none is loaded.
	static void Show(string adUnit)
	{
		if (adUnit == null)
		{
			return;
		}
		InterstitialsShown++;
		Engine.Later(() =>
		{
			MoPubAndroidManager.RaiseInterstitialShown(adUnit);
			Engine.Later(() => MoPubAndroidManager.RaiseInterstitialDismissed(adUnit));
		});
	}
}
