using System;
using UnityEngine;

#if UNITY_IOS
using UnityEngine.iOS;
#endif

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS || UNITY_WP8
public class AdManagerScript : MonoBehaviour
{
		// NOTE : Visit http://support.mopub.com/customer/portal/articles/883525-adunits to create ad units and get the code
		[HideInInspector]
		public string _ITunesID						= string.Empty;
		public string _bannerAdUnitIdAndroidPhone 	= "YOUR_BANNER_AD_UNIT_ID_ANDROID_PHONE"; // Enter first banner ad unit id used in this app (Android Phone)
		public string _bannerAdUnitIdAndroidTablet 	= "YOUR_BANNER_AD_UNIT_ID_ANDROID_TABLET"; // Enter first banner ad unit id used in this app (Android Tablet)
		public string _interstitialAdUnitIdAndroidPhone = "YOUR_INTERSTITIAL_AD_UNIT_ID_ANDROID"; // Enter first interstitial ad unit id used in this app (Android Phone)
		public string _interstitialAdUnitIdAndroidTablet = "YOUR_INTERSTITIAL_AD_UNIT_ID_ANDROID"; // Enter first interstitial ad unit id used in this app (Android Tablet)
		public string _interstitialVideoAdUnitIdAndroid = "YOUR_VIDEO_AD_UNIT_ID_ANDROID"; // Enter first interstitial (video) ad unit id used in this app (Android)
		public string _rewardedVideoAdUnitIdAndroid = ""; // Enter first rewarded video ad unit id used in this app (Android)

		public string _bannerAdUnitIdIOSPhone 	= "YOUR_BANNER_AD_UNIT_ID_IOS_PHONE"; // Enter first banner ad unit id used in this app (iOS Phone)
		public string _bannerAdUnitIdIOSTablet	= "YOUR_BANNER_AD_UNIT_ID_IOS_TABLET"; // Enter first banner ad unit id used in this app (iOS Tablet)
		public string _interstitialAdUnitIdIOSPhone = "YOUR_INTERSTITIAL_AD_UNIT_ID_IOS_PHONE"; // Enter first interstitial ad unit id used in this app (iOS Phone)
		public string _interstitialAdUnitIdIOSTablet = "YOUR_INTERSTITIAL_AD_UNIT_ID_IOS_TABLET"; // Enter first interstitial ad unit id used in this app (iOS Tablet)
		public string _interstitialVideoAdUnitIdIOS = "YOUR_VIDEO_AD_UNIT_ID_IOS"; // Enter first interstitial (video) ad unit id used in this app (iOS)
		public string _rewardedVideoAdUnitIdIOS	= ""; // Enter first rewarded video ad unit id used in this app (iOS)

		private MoPubAndroid mMoPubInterstitials;
		// Banner
		public event System.Action bannerLoadEvent;
		// Interstitial
		public event System.Action interstitialLoadEvent;
		public event System.Action interstitialShownEvent;
		// Video Interstitial
		public event System.Action videoInterstitialLoadEvent;
		public event System.Action videoInterstitialShownEvent;
		// Singleton
		private static AdManagerScript m_Instance = null;
	
		public static AdManagerScript Instance
		{	
				get 
					{	
						return m_Instance;
					}
		}
	
		// Use this for initialization
		void Start ()
		{
				Debug.Log ("Start AdManager.");
				m_Instance = this;

				mMoPubInterstitials = new MoPubAndroid ();
				mMoPubInterstitials.reportApplicationOpen ();
				mMoPubInterstitials.initialiseRewardedVideoAd();
				// Banner
				MoPubAndroidManager.onAdLoadedEvent += OnBannerAdLoadedEvent;
				// Interstitial
				MoPubAndroidManager.onInterstitialLoadedEvent += OnInterstitialLoadedEvent;
				MoPubAndroidManager.onInterstitialShownEvent += OnInterstitialShownEvent;
				MoPubAndroidManager.onInterstitialFailedEvent += OnInterstitialFailedEvent;
				MoPubAndroidManager.onRewardedVideoLoadSuccessEvent += OnRewardedVideoLoadSuccessEvent;
				MoPubAndroidManager.onRewardedVideoLoadFailureEvent += OnRewardedVideoLoadFailureEvent;
				MoPubAndroidManager.onRewardedVideoStartedEvent += OnRewardedVideoStarted;
				MoPubAndroidManager.onRewardedVideoPlaybackErrorEvent += OnRewardedVideoPlaybackError;
				MoPubAndroidManager.onRewardedVideoClosedEvent += OnRewardedVideoClosed;
				MoPubAndroidManager.onRewardedVideoCompletedEvent += OnRewardedVideoCompleted;
		}
		
		public void showBanner()
		{
				Debug.Log ("Show Banner.");
				mMoPubInterstitials.createBanner (GetMoPubBannerUnitID (), MoPubAdPlacement.BottomCenter);
		}
		
		public void destroyBanner()
		{
				Debug.Log ("Destroy Banner.");
				mMoPubInterstitials.destroyBanner ();
		}
		
		public void loadInterstitial()
		{
				Debug.Log ("Load Interstitial.");
				mMoPubInterstitials.requestInterstitalAd (GetMoPubInterstitialUnitID ());
		}
		
		public void showInterstitial()
		{
				Debug.Log ("Show Interstitial.");
				if (mMoPubInterstitials.isInterstitalAdReady ())
				{
						mMoPubInterstitials.showInterstitalAd ();
				}
				else
				{
						mMoPubInterstitials.requestInterstitalAd (GetMoPubInterstitialUnitID ());
				}
		}
		
		// Video Interstitial
		public void loadVideoInterstitial()
		{
				Debug.Log ("Load Video Interstitial.");
				mMoPubInterstitials.requestVideoInterstitalAd (GetMoPubVideoUnitID ());
		}
		
		public void showVideoInterstitial()
		{
				Debug.Log ("Show Video Interstitial.");
				if (mMoPubInterstitials.isVideoInterstitalAdReady ())
				{
						mMoPubInterstitials.showVideoInterstitalAd ();
				}
				else
				{
						mMoPubInterstitials.requestVideoInterstitalAd (GetMoPubVideoUnitID ());
				}
		}
		
		
		// Rewarded Video
		public void loadRewardedVideoInterstitial ()
		{
				Debug.Log ("Load Rewarded Video.");
				mMoPubInterstitials.loadRewardedVideoAd (GetMoPubRewardedVideoUnitID ());
		}
		
		public void showRewardedVideo ()
		{
				Debug.Log ("Show Rewarded Video.");
				mMoPubInterstitials.showRewardedVideoAd (GetMoPubRewardedVideoUnitID ());
		}
		// NOTE : You would have changed your MoPub ad unit id while using their
		//        demo ad id, you should change it again when you are uploading
		//        your updated game to the store.
		public string GetMoPubInterstitialUnitID ()
		{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
						return IsTablet () ? _interstitialAdUnitIdIOSTablet : _interstitialAdUnitIdIOSPhone;
				if (IsTablet ())
						return _interstitialAdUnitIdAndroidTablet;
				else
						return _interstitialAdUnitIdAndroidPhone;
		}
		public string GetMoPubBannerUnitID ()
		{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
						return IsTablet () ? _bannerAdUnitIdIOSTablet : _bannerAdUnitIdIOSPhone;
				if (IsTablet ())
						return _bannerAdUnitIdAndroidTablet;
				else
						return _bannerAdUnitIdAndroidPhone;
		}
		
		public string GetMoPubVideoUnitID ()
		{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
						return _interstitialVideoAdUnitIdIOS;
				return _interstitialVideoAdUnitIdAndroid;
		}
		
		public string GetMoPubRewardedVideoUnitID ()
		{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
						return _rewardedVideoAdUnitIdIOS;
				return _rewardedVideoAdUnitIdAndroid;
		}
		
		private void OnBannerAdLoadedEvent (string adUnitCode)
		{
				Debug.Log ("Banner Loaded: " + adUnitCode);
				if (bannerLoadEvent != null)
				{
						bannerLoadEvent ();
				}
		}
		
		void OnInterstitialLoadedEvent (string adUnitCode = "")
		{
				Debug.Log ("Interstitial Loaded: " + adUnitCode);
				if (adUnitCode.Equals (GetMoPubVideoUnitID ()))
				{
						Debug.Log ("Video Interstitial Loaded.");
						if (videoInterstitialLoadEvent != null)
						{
								videoInterstitialLoadEvent ();
						}
				}
				else if (adUnitCode.Equals (GetMoPubInterstitialUnitID ()))
				{
						Debug.Log ("Static Interstitial Loaded.");
						if (interstitialLoadEvent != null)
						{
								interstitialLoadEvent ();
						}
				}
		}
		
		void OnInterstitialShownEvent (string adUnitCode = "")
		{
				Debug.Log ("Interstitial Shown: " + adUnitCode);
				if (adUnitCode.Equals (GetMoPubVideoUnitID ()))
				{
						// Trigger video interstitial shown event.
						Debug.Log ("Video Interstitial Shown.");
						if (videoInterstitialShownEvent != null)
						{
								videoInterstitialShownEvent ();
						}
						mMoPubInterstitials.requestVideoInterstitalAd (GetMoPubVideoUnitID ());
				}
				else if (adUnitCode.Equals (GetMoPubInterstitialUnitID ()))
				{
						// Trigger interstitial shown event.
						Debug.Log ("Static Interstitial Shown.");
						if (interstitialShownEvent != null)
						{
								interstitialShownEvent ();
						}
						mMoPubInterstitials.requestInterstitalAd (GetMoPubInterstitialUnitID ());
				}
		}
		
		void OnInterstitialFailedEvent (string adUnitCode = "")
		{
				Debug.Log ("Interstitial Failed To Load: " + adUnitCode);
				if (adUnitCode.Equals (GetMoPubVideoUnitID ()))
				{
						Debug.Log ("Video Interstitial Failed to Load.");
				}
				else if (adUnitCode.Equals (GetMoPubInterstitialUnitID ()))
				{
						Debug.Log ("Static Interstitial Failed to Load.");
				}
		}
		
		void OnRewardedVideoLoadSuccessEvent (string adUnitCode = "")
		{
				Debug.Log ("Rewarded Video Load Successful: " + adUnitCode);
		}
		
		void OnRewardedVideoLoadFailureEvent (string adUnitCode = "")
		{
				Debug.Log ("Rewarded Video Failed To Load: " + adUnitCode);
				mMoPubInterstitials.loadRewardedVideoAd (GetMoPubRewardedVideoUnitID ());
		}
		
		void OnRewardedVideoStarted (string adUnitCode = "")
		{
				Debug.Log ("Rewarded Video Started: " + adUnitCode);
		}
		
		void OnRewardedVideoPlaybackError (string adUnitCode = "")
		{
				Debug.Log ("Rewarded Video Playback Error: " + adUnitCode);
		}
		
		void OnRewardedVideoClosed (string adUnitCode = "")
		{
				Debug.Log ("Rewarded Video Closed: " + adUnitCode);
		}
		
		void OnRewardedVideoCompleted (string rewardAmount = "")
		{
				Debug.Log ("Rewarded Video Completed: " + rewardAmount);
		}

		public bool IsTablet ()
		{
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				{
						// An unknown dpi (0) counts as a phone.
						if(Screen.dpi == 0)
							return false;
						float screenWidth = Screen.width / Screen.dpi;
						float screenHeight = Screen.height / Screen.dpi;
						double size = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
						if(size >= 7)
							return true;
						else
							return false;
				}
				//Default to tablet if not a supported platform.
				return true;
		}
}
#else
// Dummy class to clear "type or namespace not found" compile error
public class AdManagerScript : MonoBehaviour
{

}
#endif
