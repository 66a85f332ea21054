#define AMAZON_ADS


using System;
using UnityEngine;

public class tMoPub : MonoBehaviour
{
	public enum eAdState
	{
		Init,
		Caching,
		ReadyToDisplay,
		Displaying,
		FailedLoad,
		Off
	};

	[HideInInspector]
	public bool				m_bLoaded					= false;
	[HideInInspector]
	public int				m_failedCount				= 0;
	
	
	private MoPubAndroid	m_moPubAndroid				= null;
	private bool			m_bBannerPresent			= false;
	private tState			m_interstitialState			= new tState();
	private bool			m_bNextIsVideo;		
	private float			m_initialDelayBeforeAdLoading = 5.0f;
	private bool			m_bLoadFailed;
	private bool			m_bAdShown					= false;

	private bool			m_bHasReportedOpen			= false;
	
	// Singleton
	private static tMoPub	s_instance = null;

	
	public bool				HasAdCached()		{ return m_interstitialState.GetMain() == (int)eAdState.ReadyToDisplay; }
	public bool				HasAdShown()		{ return m_bAdShown; }
	public bool				LoadFailed()		{ return m_bLoadFailed; }


	
	// Singleton
	public static tMoPub	Get()		{ return s_instance; }
	
	
	// Unity Methods
	// Use this for initialization
	
	
	void Awake()
	{
		s_instance = this;
		m_moPubAndroid = new MoPubAndroid();
	}
	
	
	void Update()
	{
		if ( m_bHasReportedOpen == false && tProjectSettings.Get() != null )
		{
			try
			{
				m_moPubAndroid.reportApplicationOpen();				
			}
			catch (Exception /*e*/)
			{
			}
			
			m_bHasReportedOpen = true;
		}
		
		
		m_interstitialState.Update();
		
		switch ( (eAdState)m_interstitialState.GetMain() )
		{
		case eAdState.Init:
			switch ( m_interstitialState.GetSub() )
			{
			case 0:
				if ( tPlayer.Get().GetNoAds() == true )
				{
					// No Ads
					m_interstitialState.SetMain( (int)eAdState.Off );	
				}
				else
				{
					if ( tAdManager.Get() != null )
					{
						tAdManager.Get().InterstitialClosed();
					}
					
					m_interstitialState.IncSub();					
				}
				break;
				
				
			case 1:
				if ( m_interstitialState.GetTime() > m_initialDelayBeforeAdLoading )
				{
					try
					{
						m_initialDelayBeforeAdLoading = 1.0f;
						m_bAdShown = false;
						m_bLoadFailed = false;	
						
						tLog.Log( tLog.eType.Adverts, "MoPub Request Interstitial: video=" + m_bNextIsVideo );
						
						if ( m_bNextIsVideo == true )
						{
							tFlurry.Get().LogEvent( "Ad_Video_Request_Event" );
							m_moPubAndroid.requestInterstitalAd( GetVideoKey() );
						}
						else
						{
							tFlurry.Get().LogEvent( "Ad_Static_Request_Event" );
							m_moPubAndroid.requestInterstitalAd( GetStaticKey() );	
						}				
						
						m_interstitialState.SetMain( (int)eAdState.Caching );
					}
					catch (Exception e )
					{
						tLog.Log( tLog.eType.Adverts, "MoPub Request Exception: " + e.ToString() );
					}					
				}
				break;
			}
			break;
		
		
		
		case eAdState.Caching:
			if ( m_interstitialState.GetTime() > 120.0f )
			{
				m_bNextIsVideo = false;
				
				m_bLoadFailed = true;
				
				m_interstitialState.SetMain( (int)eAdState.Init );
			}
			break;
		
		
		
		case eAdState.ReadyToDisplay:
			break;
			
			
			
		case eAdState.Displaying:
			if ( m_interstitialState.GetTime() > 60.0f )
			{
				// Close this if not already
				tLog.Log( tLog.eType.Adverts, "MP: Timed out during display");
				
				m_interstitialState.SetMain( (int)eAdState.Init );
			}
			break;
			
			
			
		case eAdState.FailedLoad:
			
			if ( m_interstitialState.GetTime() > 10.0f )
			{
				m_bNextIsVideo = false;
				
				m_interstitialState.SetMain( (int)eAdState.Init );	
			}
		
			break;
		
		
		case eAdState.Off:
			break;
		}
	}
	
	
	
	
	// Debug Methods
	public void DirectRequestInterstitial( string provider )
	{
		m_bLoaded 		= false;
		m_failedCount 	= 0;

		// Request
		m_moPubAndroid.requestInterstitalAd(provider);
	}
	
	
	public void DirectShowInterstitial( string provider )
	{
		m_bLoaded 		= false;
		m_failedCount 	= 0;

		// Show
		m_moPubAndroid.showInterstitalAd();
	}
	
	
	public void CacheInterstitial()
	{
		m_bNextIsVideo = false;
		
		m_interstitialState.SetMain( (int)eAdState.Init );
	}
	
	
	public void ForceCacheVideo()
	{
		m_bNextIsVideo	= true;
		m_bLoadFailed	= false;
			
		tFlurry.Get().LogEvent( "Ad_Video_Request_Event" );
		
		tLog.Log( tLog.eType.Adverts, "MP: ForceCacheVideo");
		
		m_moPubAndroid.requestInterstitalAd( GetVideoKey() );
		
		m_interstitialState.SetMain( (int)eAdState.Caching );
	}
	
	
	
	// Banner
	public void ShowBanner( bool bShow )
	{
		tLog.Log( tLog.eType.Adverts, "MoPub - ShowBanner " + bShow );
		try
		{
			if ( bShow == true && tPlayer.Get().GetNoAds() == false )
			{
				if ( m_bBannerPresent == false )
				{
					m_moPubAndroid.createBanner( GetBannerKey(), MoPubAdPlacement.BottomCenter );		
				}
				else
				{
					m_moPubAndroid.hideBanner(false);					
				}
			}
			else
			{
				m_moPubAndroid.hideBanner(true);
			}
		}
		catch (Exception /*e*/)
		{
		}
	}
	
	
	
	
	// Interstitials
	public bool ShowInterstitial( bool bNextIsVideo )
	{	
		bool bShown = false;
		
		try
		{
			if ( tPlayer.Get().GetNoAds() == false )
			{
				m_bAdShown = false;
				
				bool bWasVideo = m_bNextIsVideo;
				m_bNextIsVideo = bNextIsVideo;
				
				if ( m_interstitialState.GetMain() == (int)eAdState.ReadyToDisplay )
				{
					tLog.Log( tLog.eType.Adverts, "MP: Show interstitial - " + ( bWasVideo == true ? "video" : "static" ) );
					
					m_moPubAndroid.showInterstitalAd();
	
					
					if ( bWasVideo == true )
					{
						tFlurry.Get().LogEvent( "Ad_Video_Shown_Event" );
					}
					else
					{
						tFlurry.Get().LogEvent( "Ad_Static_Shown_Event" );
					}
					
					bShown = true;
					m_interstitialState.SetMain( (int)eAdState.Displaying );
				}
				else
				{
					tLog.Log( tLog.eType.Adverts, "MP: Show interstitial NOT READY - State = " + (eAdState)m_interstitialState.GetMain());
					
					// Not ready so start again
					m_interstitialState.SetMain( (int)eAdState.Init );
				}
			}
		}
		catch (Exception /*e*/)
		{
		}
		
		return bShown;
	}
	
	
	private string GetBannerKey()
	{
		if ( IsPhoneBanner() == true )
		{
			switch (tProjectSettings.Get().m_platform)
			{
				default: break;
				case tProjectSettings.ePlatform.Google:			return tProjectSettings.Get().m_MoPub_BannerAndroidPhone;
				case tProjectSettings.ePlatform.iOS:			return tProjectSettings.Get().m_MoPub_BannerIOSPhone;
#if AMAZON_ADS
				case tProjectSettings.ePlatform.Amazon:			return tProjectSettings.Get().m_MoPub_BannerAmazonPhone;
#endif				
			}
		}
		else
		{
			switch (tProjectSettings.Get().m_platform)
			{
				default: break;
				case tProjectSettings.ePlatform.Google:			return tProjectSettings.Get().m_MoPub_BannerAndroidTablet;
				case tProjectSettings.ePlatform.iOS:			return tProjectSettings.Get().m_MoPub_BannerIOSTablet;
#if AMAZON_ADS
				case tProjectSettings.ePlatform.Amazon:			return tProjectSettings.Get().m_MoPub_BannerAmazonTablet;
#endif				
			}
		}

		
		return null;
	}
	
	
	
	private string GetStaticKey()
	{
		if ( IsPhone() == true )
		{
			switch (tProjectSettings.Get().m_platform)
			{
				default: break;
				case tProjectSettings.ePlatform.Google:			return tProjectSettings.Get().m_MoPub_StaticAndroidPhone;
				case tProjectSettings.ePlatform.iOS:			return tProjectSettings.Get().m_MoPub_StaticIOSPhone;
#if AMAZON_ADS
				case tProjectSettings.ePlatform.Amazon:			return tProjectSettings.Get().m_MoPub_StaticAmazonPhone;
#endif				
			}
		}
		else
		{
			switch (tProjectSettings.Get().m_platform)
			{
				default: break;
				case tProjectSettings.ePlatform.Google:			return tProjectSettings.Get().m_MoPub_StaticAndroidTablet;
				case tProjectSettings.ePlatform.iOS:			return tProjectSettings.Get().m_MoPub_StaticIOSTablet;
#if AMAZON_ADS
				case tProjectSettings.ePlatform.Amazon:			return tProjectSettings.Get().m_MoPub_StaticAmazonTablet;
#endif				
			}
		}

		return null;
	}
	
	
	private string GetVideoKey()
	{
		if ( IsPhone() == true )
		{
			switch (tProjectSettings.Get().m_platform)
			{
				default: break;
				case tProjectSettings.ePlatform.Google:			return tProjectSettings.Get().m_MoPub_VideoAndroidPhone;
				case tProjectSettings.ePlatform.iOS:			return tProjectSettings.Get().m_MoPub_VideoIOSPhone;
#if AMAZON_ADS
				case tProjectSettings.ePlatform.Amazon:			return tProjectSettings.Get().m_MoPub_VideoAmazonPhone;
#endif				
			}
		}
		else
		{
			switch (tProjectSettings.Get().m_platform)
			{
				default: break;
				case tProjectSettings.ePlatform.Google:			return tProjectSettings.Get().m_MoPub_VideoAndroidTablet;
				case tProjectSettings.ePlatform.iOS:			return tProjectSettings.Get().m_MoPub_VideoIOSTablet;
#if AMAZON_ADS
				case tProjectSettings.ePlatform.Amazon:			return tProjectSettings.Get().m_MoPub_VideoAmazonTablet;
#endif				
			}
		}
		
		return null;
	}
	
	
	private bool IsPhone()
	{
		float dpi 	= Screen.dpi;
		// An unknown dpi (0) counts as a phone.
		if ( dpi == 0.0f )
			return true;
		float dens	= dpi / 160.0f;
	
		float width = Screen.width / dens;
		float height = Screen.height / dens;	
		Debug.Log( "isPhone: Density: " + dens + ", Width: " + width + ", Height: " + height );
		
		if ( width < 768.0f || height < 1024.0f )
			return true;	
		
		return false;
	}
	
	
	private bool IsPhoneBanner()
	{
		float dpi 	= Screen.dpi;
		// An unknown dpi (0) counts as a phone.
		if ( dpi == 0.0f )
			return true;
		float dens	= dpi / 160.0f;
	
		float width = Screen.width / dens;
		
		Debug.Log( "isPhoneBanner:  Density: " + dens + ", Width: " + width );
		
		if ( width < 728.0f  )
			return true;	
		
		return false;
	}
	
	
	// Events
	void OnEnable()
	{
		MoPubAndroidManager.onAdLoadedEvent				+= onAdLoadedEvent;
		MoPubAndroidManager.onAdFailedEvent				+= onAdFailedEvent;
		MoPubAndroidManager.onAdClickedEvent			+= onAdClickedEvent;
		MoPubAndroidManager.onAdExpandedEvent			+= onAdExpandedEvent;
		MoPubAndroidManager.onAdCollapsedEvent			+= onAdCollapsedEvent;
		MoPubAndroidManager.onInterstitialLoadedEvent	+= onInterstitialLoadedEvent;
		MoPubAndroidManager.onInterstitialFailedEvent	+= onInterstitialFailedEvent;
		MoPubAndroidManager.onInterstitialShownEvent	+= onInterstitialShownEvent;
		MoPubAndroidManager.onInterstitialClickedEvent	+= onInterstitialClickedEvent;
		MoPubAndroidManager.onInterstitialDismissedEvent+= onInterstitialDismissedEvent;
	}
	
	
	void OnDisable()
	{
    	MoPubAndroidManager.onAdLoadedEvent				-= onAdLoadedEvent;
		MoPubAndroidManager.onAdFailedEvent				-= onAdFailedEvent;
		MoPubAndroidManager.onAdClickedEvent			-= onAdClickedEvent;
		MoPubAndroidManager.onAdExpandedEvent			-= onAdExpandedEvent;
		MoPubAndroidManager.onAdCollapsedEvent			-= onAdCollapsedEvent;
		MoPubAndroidManager.onInterstitialLoadedEvent	-= onInterstitialLoadedEvent;
		MoPubAndroidManager.onInterstitialFailedEvent	-= onInterstitialFailedEvent;
		MoPubAndroidManager.onInterstitialShownEvent	-= onInterstitialShownEvent;
		MoPubAndroidManager.onInterstitialClickedEvent	-= onInterstitialClickedEvent;
		MoPubAndroidManager.onInterstitialDismissedEvent-= onInterstitialDismissedEvent;
	}

	
	
	// BANNER Events
	void onAdLoadedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onAdLoadedEvent");
		m_bBannerPresent = true;
	}


	void onAdFailedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onAdFailedEvent");
	}
	

	void onAdClickedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onAdClickedEvent");
	}
	
	
	void onAdExpandedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onAdExpandedEvent");
	}
	
	
	void onAdCollapsedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onAdCollapsedEvent");
	}
	


    	
	// INTERSTITIAL Events
	void onInterstitialLoadedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onInterstitialLoadedEvent");

		if ( m_bNextIsVideo == true )
		{
			tFlurry.Get().LogEvent( "Ad_Video_Fill_Event" );
		}
		else
		{
			tFlurry.Get().LogEvent( "Ad_Static_Fill_Event" );
		}
		
		m_bLoaded = true;
		m_interstitialState.SetMain( (int)eAdState.ReadyToDisplay );
	}


	void onInterstitialFailedEvent( string adUnit )
	{
		m_bLoadFailed = true;
		m_failedCount ++;
		
		tLog.Log( tLog.eType.Adverts, "MP: onInterstitialFailedEvent");

		if ( m_interstitialState.GetMain() == (int)eAdState.Caching )
		{
			m_interstitialState.SetMain( (int)eAdState.FailedLoad );
		}
	}


	void onInterstitialShownEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onInterstitialShownEvent");
		
		
		m_bAdShown = true;
		
		if ( m_interstitialState.GetMain() == (int)eAdState.Displaying )
		{
			m_interstitialState.SetMain( (int)eAdState.Init );
		}			
	}


	void onInterstitialClickedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onInterstitialClickedEvent");
		
		if ( m_interstitialState.GetMain() == (int)eAdState.Displaying )
		{
			m_interstitialState.SetMain( (int)eAdState.Init );
		}
	}


	void onInterstitialDismissedEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: onInterstitialDismissedEvent");
		
		tAdManager.Get().AdDismissed();			
		
		if ( m_interstitialState.GetMain() == (int)eAdState.Displaying )
		{
			m_interstitialState.SetMain( (int)eAdState.Init );
		}
	}
	
	
	
	void interstitialDidExpireEvent( string adUnit )
	{
		tLog.Log( tLog.eType.Adverts, "MP: interstitialDidExpireEvent");
	}
}
