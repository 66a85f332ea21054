/*
 * Holds per-platform build and service settings edited in the Unity inspector, and exposes one
 * instance through the static Get accessor so other code can read them. Awake claims the singleton
 * only when none exists yet and keeps that object alive across scene loads, so the settings
 * survive scene changes. The getters choose between platform-specific fields by m_platform, so it
 * must name the target before values are read. With None, GetFlurryKey returns null and the other
 * getters fall back to their non-iOS branch.
 */
#region USING_STATEMENTS
using UnityEngine;
#endregion


public class tProjectSettings : MonoBehaviour
{
	#region UNITY_EDITOR_EDITABLE
	/// <summary>
	/// Every getter below branches on this value; the default None matches no platform case.
	/// </summary>
	public ePlatform	m_platform = ePlatform.None;				// <- Set this PRIOR to version change (bloddy cpp file compiler error)
	public string		m_versionNum = "1.00";						// <- Set this Prior to creating store version
	public string		m_iapSkuPrefixAndroid = string.Empty;
	public string		m_iapSkuPrefixIOS = string.Empty;
	public string		m_publicKey = string.Empty;
	/// <summary>
	/// Account credentials and service identifiers are plain inspector strings read directly by
	/// other code; none of them is checked here.
	/// </summary>
	public string		m_parseUserPassword = string.Empty;		// The device's Parse user (named by the device id) logs in with it.

	public string		m_contactUsSubject = string.Empty;

	public string		m_facebookAppID = string.Empty;

	// Only Google.
	public string		m_googleLeaderboardID = string.Empty;
	public string		m_googleAppID = string.Empty;			// Used in GoogleServices.xml also.
	public string		m_googleGcmApiKey = string.Empty;		// Used in GoogleServices.xml also.

	// Only Amazon
	public string		m_gameCircleLeaderboardID = string.Empty;

	public string		m_gameCenterLeaderboardID = string.Empty;	// Only iOS.
	public string		m_achievementPrefixIOS = string.Empty;

	public string		m_bundleIdentifierAndroid = string.Empty;
	public string		m_bundleIdentifierIOS = string.Empty;
	// Not used (for iOS this should point to iTunes Connect listing of this app for upsell)
	public string 		m_iTunesAppID = string.Empty;

	public string		m_flurryKeyGoogle = string.Empty;
	public string		m_flurryKeyIOS = string.Empty;
	public string		m_flurryKeyAmazon = string.Empty;
	#endregion

	// Shared ad network settings.
	public string	m_AdColonyAppID = string.Empty;
	public string	m_AdColonyZoneID = string.Empty;

	public string	m_AmazonAdsAppID = string.Empty;

	public string	m_AdxAppSignature = string.Empty;
	public string	m_AdxClientID = string.Empty;

	public string	m_MoPub_BannerIOSPhone = string.Empty;
	public string	m_MoPub_BannerIOSTablet = string.Empty;
	public string	m_MoPub_BannerAndroidPhone = string.Empty;
	public string	m_MoPub_BannerAndroidTablet = string.Empty;
	public string	m_MoPub_BannerAmazonPhone = string.Empty;
	public string	m_MoPub_BannerAmazonTablet = string.Empty;
	public string	m_MoPub_StaticIOSPhone = string.Empty;
	public string	m_MoPub_StaticIOSTablet = string.Empty;
	public string	m_MoPub_StaticAndroidPhone = string.Empty;
	public string	m_MoPub_StaticAndroidTablet = string.Empty;
	public string	m_MoPub_StaticAmazonPhone = string.Empty;
	public string	m_MoPub_StaticAmazonTablet = string.Empty;
	public string	m_MoPub_VideoIOSPhone = string.Empty;
	public string	m_MoPub_VideoIOSTablet = string.Empty;
	public string	m_MoPub_VideoAndroidPhone = string.Empty;
	public string	m_MoPub_VideoAndroidTablet = string.Empty;
	public string	m_MoPub_VideoAmazonPhone = string.Empty;
	public string	m_MoPub_VideoAmazonTablet = string.Empty;


	[HideInInspector] public bool			m_bBannersOn;

	#region ENUMS
	/// <summary>
	/// Google, iOS and Amazon take 0 to 2, so Max equals the number of platforms listed before it;
	/// None is pinned to -1 so it falls outside that range.
	/// </summary>
	public enum ePlatform
	{
		Google,
		iOS,
		Amazon,
		Max,
		None = -1
	}
	#endregion

	#region PRIVATE_MEMBERS
	static tProjectSettings		s_instance;
	#endregion

	#region STATIC_MEMBERS
	public static tProjectSettings Get () {
		return s_instance;
	}
	#endregion


	#region UNITY_CALLBACKS
	/// <summary>
	/// A second instance leaves s_instance as it is and is not kept across loads, but it still runs
	/// LoadSettingsFile.
	/// </summary>
	void Awake () {
		if ( s_instance == null ) {
			s_instance = this;
			DontDestroyOnLoad (gameObject);
		}

		LoadSettingsFile();
	}
	#endregion

	#region SETTINGS return(s)
	void LoadSettingsFile () {
	}

	/// <summary>
	/// Returns null rather than an empty string when m_platform is None or Max, since neither
	/// matches a case.
	/// </summary>
	public string GetFlurryKey () {
		switch ( m_platform ) {
			case ePlatform.Google:	return m_flurryKeyGoogle;
			case ePlatform.iOS:		return m_flurryKeyIOS;
			case ePlatform.Amazon:	return m_flurryKeyAmazon;
		}

		return null;
	}

	public string GetIapSkuPrefix () {
		// Every platform other than iOS, including Amazon and None, gets the Android prefix.
		return ( m_platform == ePlatform.iOS ? m_iapSkuPrefixIOS : m_iapSkuPrefixAndroid );
	}

	public string GetAchievementPrefix () {
		// Example: on iOS with m_achievementPrefixIOS set to "abc" this returns "abc."; every
		// other platform gets an empty string, so callers can prepend the result without checking
		// the platform.
		return ( m_platform == ePlatform.iOS ? m_achievementPrefixIOS + "." : string.Empty );
	}

	public string GetBundleIdentifier () {
		// Same split as GetIapSkuPrefix: Amazon and None use the Android identifier.
		return ( m_platform == ePlatform.iOS ? m_bundleIdentifierIOS : m_bundleIdentifierAndroid );
	}
	#endregion

}
