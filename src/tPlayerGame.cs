/*
 * Keeps the game's tunable settings as a scene-persistent singleton: puzzle coin rewards, hint
 * prices and "show again" flags, rate-app timing, remove-ads and coin booster parameters, and
 * tutorial progress. ReceivedConfig only stores a server config. The next Update applies it
 * through UpdateConfigSettings, which also pushes values into tAdManager, tPlayer, tSocialManager
 * and tIAPManager. Every config read caches a server value in PlayerPrefs and falls back to that
 * cache or a default, so a launch without a config still uses the last values received. SaveLocal
 * and LoadLocal persist the player-side fields, and some of them share PlayerPrefs keys with the
 * config cache.
 */
using System;
using UnityEngine;
using PreviewLabs;
using Parse;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class tPlayerGame : MonoBehaviour 
{
	//Data setup in the code
	private int[] m_puzzleCoins = {5,10,15,20};
	[HideInInspector]
	public int m_difficulty;
	/// <summary>
	/// Max is the hint count that sizes m_bShowHints; None is -1 and cannot be used as an index.
	/// </summary>
	public enum eHint { None = -1, Undo, Shuffle, ShowMove, Max}

	//Given from server
	private bool m_rateAppBribe = false; 

	//Local settings
	private bool[] m_bShowHints = new bool[(int)eHint.Max];
	private bool m_bHasRatedGame = false;

	//Server
	private bool m_bRemoveAdsEnabled = false;
	private bool m_bShowLeaderboardButton = false;
	private bool m_bCoinBoosterWasAboveMinCoins = false;
	
	/// <summary>
	/// Pending server config: non-null from ReceivedConfig until the next Update has applied it,
	/// and the GetConfig helpers read from it.
	/// </summary>
	private ParseConfig m_config = null;
	private bool m_bConfigFaulted = false;
	private bool m_bHasReceivedConfig = false;
	
	//Cloud settings server
	private int m_tutorialStage = 0;

	private int m_hintUndoPrice = 10;
	private int m_hintShufflePrice = 20;
	private int m_hintShowMovePrice = 40;
	private int m_rateAppInitialDay = 2;
	private int m_rateAppRepeatDay = 3;
	/// <summary>
	/// The value 2 acts as an unset marker: UpdateConfigSettings replaces it with the configured
	/// initial day only while it still equals 2.
	/// </summary>
	private int m_nextRateDay = 2;
	private int m_removeAdsPopUpNumClicks = 3;
	private string m_removeAdsPopUpIapID = "350coins";
	private int m_coinBoosterMinCoins = 50;
	private int m_coinBoosterMinDays = 2;
	private string m_coinBoosterIapID = "350coins";
	private bool m_bHintsShowAgain = true;
	private bool m_bPlayTutorial = true;
	private bool m_bEnableXPromo = false;
	

	public int GetPuzzleCoins(int difficulty)
	{
		// Valid only for difficulty 0 to 3; any other index throws IndexOutOfRangeException.
		return m_puzzleCoins[difficulty];
	}

	public int GetHintUndoPrice()
	{
		return m_hintUndoPrice;
	}
	
	public int GetHintShufflePrice()
	{
		return m_hintShufflePrice;
	}
	
	public int GetHintShowMovePrice()
	{
		return m_hintShowMovePrice;
	}

	public bool HintShowAgainMessageOn()
	{
		return m_bHintsShowAgain;
	}
	
	public bool GetRateAppBribe()
	{
		return m_rateAppBribe;
	}
	
	public int GetRateAppRepeatDay()
	{
		return m_rateAppRepeatDay;
	}
	
	public void HasRatedGame(bool bRated)
	{
		m_bHasRatedGame = bRated;
	}
	
	public bool HasRatedGame()
	{
		return m_bHasRatedGame;
	}

	public void NextRateDay(int day)
	{
		m_nextRateDay = day;
	}

	public int NextRateDay()
	{
		return m_nextRateDay;
	}
	
	public bool ShowLeaderboardButton()
	{
		return m_bShowLeaderboardButton;
	}

	public int GetCoinBoosterMinCoins()
	{
		return m_coinBoosterMinCoins;
	}
	
	public int GetCoinBoosterMinDays()
	{
		return m_coinBoosterMinDays;
	}
	
	public string GetCoinBoosterIapID()
	{
		return m_coinBoosterIapID;
	}
	
	public void CoinBoosterWasAboveMinCoins(bool bWas)
	{
		m_bCoinBoosterWasAboveMinCoins = bWas;
	}
	
	public bool CoinBoosterWasAboveMinCoins()
	{
		return m_bCoinBoosterWasAboveMinCoins;
	}

	public int GetRemoveAdsPopUpNumClicks()
	{
		return m_removeAdsPopUpNumClicks;
	}
	
	public string GetRemoveAdsPopUpIapID()
	{
		return m_removeAdsPopUpIapID;
	}
	
	public bool GetRemoveAdsEnabled()
	{
		return m_bRemoveAdsEnabled;
	}

	public void SetTutorialStage(int stage)
	{
		m_tutorialStage = stage;
	}

	public int GetTutorialStage()
	{
		return m_tutorialStage;
	}

	public void PlayTutorial(bool bPlay)
	{
		m_bPlayTutorial = bPlay;
	}

	public bool PlayTutorial()
	{
		return m_bPlayTutorial;
	}

	//==========SINGLETON===============
	private static tPlayerGame s_instance = null;

	// Note: if we don't want to generate a useless object
	// we can create the instance at the first call to get
	public static tPlayerGame Get()
	{
		// Returns null until Awake has run on an instance.
		return s_instance;
	}
	


	//==========MONOBEHAVIOUR===============
	void Awake()
	{
		// The most recently awakened instance becomes the singleton and survives scene loads.
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// Update is called once per frame
	void Update()
	{
		// UpdateConfigSettings must run while m_config is still set, because the GetConfig helpers
		// read it; clearing it afterwards applies each received config exactly once.
		if (m_config != null)
		{
			tLog.Log(tLog.eType.Hud, "Config received");
			UpdateConfigSettings();
			m_bHasReceivedConfig = true;
			tAdManager.Get().EnableXPromo(m_bEnableXPromo);

			m_config = null;
		}

		// A fault is only logged and cleared; settings keep their cached or default values.
		if (m_bConfigFaulted == true)
		{
			tLog.Log(tLog.eType.Hud, "ERROR!!! Config Faulted");
			m_bConfigFaulted = false;
		}
	}
	//==========COMMON PLAYER SETTINGS==============
	public void Clear()
	{
		// Resets player-side progress only; hint prices and config-driven values are left as they
		// are.
		for (int i=0; i<(int)eHint.Max; i++)
		{
			m_bShowHints[i] = true;
		}
		//Always show this cost
		m_bCoinBoosterWasAboveMinCoins = true;
		m_bHasRatedGame = false;
		m_nextRateDay = 2;
		m_tutorialStage = 0;
	}
	
	//Not when we clear the profile, but when we change devices
	public void ClearSocialData()
	{

	}

	public void SaveLocal()
	{
		for(int n=0; n<(int)eHint.Max; n++)
		{
			// Writes one key per hint, "ShowAgain0" to "ShowAgain2", as 1 or 0.
			PlayerPrefs.SetInt("ShowAgain"+n.ToString(), m_bShowHints[n] ? 1 : 0);
		}
		PlayerPrefs.SetInt("CoinBoosterWasAboveMinCoins", m_bCoinBoosterWasAboveMinCoins ? 1 : 0);
		PlayerPrefs.SetInt("HasRatedGame", m_bHasRatedGame ? 1 : 0);
		PlayerPrefs.SetInt("NextRateDay", m_nextRateDay);
		PlayerPrefs.SetInt("TutorialStage", m_tutorialStage);
		// These keys are the same ones GetConfigInt uses to cache the server prices, so either
		// path updates the same stored value.
		PlayerPrefs.SetInt("HintUndoCost", m_hintUndoPrice);
		PlayerPrefs.SetInt("HintShuffleCost", m_hintShufflePrice);
		PlayerPrefs.SetInt("HintNextMoveCost", m_hintShowMovePrice);
	}


	public void LoadLocal()
	{
		for(int n=0; n<(int)eHint.Max; n++)
		{
			// A missing key defaults to 1, so hints are shown until the player turns them off.
			m_bShowHints[n] = PlayerPrefs.GetInt("ShowAgain"+n.ToString(), 1) > 0 ? true : false;
		}
		m_bCoinBoosterWasAboveMinCoins = PlayerPrefs.GetInt("CoinBoosterWasAboveMinCoins", 1) > 0 ? true : false;
		m_bHasRatedGame = PlayerPrefs.GetInt("HasRatedGame", 0) > 0 ? true : false;
		m_nextRateDay = PlayerPrefs.GetInt("NextRateDay", 2);
		// Defaults to the current field values, so keys that are absent leave the in-memory values
		// unchanged.
		m_tutorialStage = PlayerPrefs.GetInt("TutorialStage", m_tutorialStage);
		m_hintUndoPrice = PlayerPrefs.GetInt("HintUndoCost", m_hintUndoPrice);
		m_hintShufflePrice = PlayerPrefs.GetInt("HintShuffleCost", m_hintShufflePrice);
		m_hintShowMovePrice = PlayerPrefs.GetInt("HintNextMoveCost", m_hintShowMovePrice);
	}

	public void NewPackAdded(tPack pack)
	{
	}
	
	public void JustLoaded()
	{
		// Runs the config update with whatever m_config holds; with no pending config every value
		// comes from the PlayerPrefs cache or defaults.
		UpdateConfigSettings();
	}

	public void GoingToStore()
	{
		tParseLogging.Log("Going to Store");
		// Reports the score and saves before the app leaves for the store.
		tSocialManager.Get().ReportScore(tPlayer.Get().GetScore());
		tPlayer.Get().Save();
	}
	
	public void SetPackCompleted(int packID)
	{
	}

	public void ShowHintAgain(eHint hintType, bool bShowAgain)
	{
		// Marks a save as required only when the flag actually changes.
		if (bShowAgain != m_bShowHints[(int)hintType])
		{
			m_bShowHints[(int)hintType] = bShowAgain;
			tPlayer.Get().SetSaveRequired(true);
		}
	}
	
	public bool ShowHintAgain(eHint hintType)
	{
		return m_bShowHints[(int)hintType];
	}
	
	public void HandleIAP(tIAPSku sku)
	{
		// Both handled codes add the SKU's coins and turn ads off; any other code does nothing
		// here.
		switch (sku.m_code)
		{
			case "noads":
				tPlayer.Get().SetNoAds(true);
				tPlayer.Get().AddCoins(sku.m_coins);
			break;
			
			case "coins":
				tPlayer.Get().AddCoins(sku.m_coins);
				tPlayer.Get().SetNoAds(true);
			break;
		}
	}
	
	private void OnApplicationPause(bool bPaused)
	{
		if (bPaused)
		{
			// Saves whenever the app is paused, since it may not return.
			tPlayer.Get().Save();
		}
	}

	public int FudgePackNumber(int packID)
	{
		return packID;
	}

	public tPackState GetCurrentPackState()
	{
		tPack pack = tPlayer.Get().GetCurrentPack();
		if (pack == null)
		{
			// Returns null when the player has no current pack.
			return null;
		}
		return pack.m_packState;
	}
	
	public void ReceivedConfig(bool bFaulted, ParseConfig config)
	{
		// Only stores the result; the next Update applies it and logs a fault.
		m_bConfigFaulted = bFaulted;
		m_config = config;
	}
	
	private void UpdateConfigSettings()
	{
		try
		{
			// Default string is built from the current rewards, e.g. "5,10,15,20", so a missing
			// entry leaves them unchanged.
			string defaultPuzzleCoins = m_puzzleCoins[0].ToString() + "," +
					m_puzzleCoins[1].ToString() + "," +
					m_puzzleCoins[2].ToString() + "," +
					m_puzzleCoins[3].ToString();

			string puzStr = GetConfigString("PuzzleCoins", defaultPuzzleCoins);
			string[] parts = puzStr.Split(',');
			// Only a list of exactly four entries is used; int.TryParse writes 0 on a bad part,
			// e.g. "5,x,15,20" gives 5, 0, 15, 20.
			if (parts.Length == 4)
			{
				for (int n=0; n<4; n++)
				{
					int.TryParse(parts[n], out m_puzzleCoins[n]);
				}
			}
		}
		catch (Exception)
		{

		}

		tAdManager adManager = tAdManager.Get();
	
		// Covers ad levels 1 to 12 with keys "AdLevel01" to "AdLevel12" and "AdLevelTime01" to
		// "AdLevelTime12". Index 0 is never touched, and both tAdManager arrays need at least 13
		// entries.
		for (int n=1; n<13; n++)
		{
			string tag = "AdLevel" + n.ToString("00");
			adManager.m_adLevels[n] = GetConfigInt(tag, adManager.m_adLevels[n]);

			tag = "AdLevelTime" + n.ToString("00");
			adManager.m_adTimes[n] = GetConfigInt(tag, adManager.m_adTimes[n]);
		}

		string wfBanner = GetConfigString("AdWaterfallBanner", null);
		// A missing or empty waterfall entry leaves the ad manager's current waterfall in place.
		if (wfBanner != null && wfBanner != string.Empty)
		{
			tAdManager.Get().SetWaterfallBanner(wfBanner);
		}

		string wfStatic = GetConfigString("AdWaterfallStatic", null);
		if (wfStatic != null && wfStatic != string.Empty)
		{
			tAdManager.Get().SetWaterfallStatic(wfStatic);
		}

		string wfVideo = GetConfigString("AdWaterfallVideo", null);
		if (wfVideo != null && wfVideo != string.Empty)
		{
			tAdManager.Get().SetWaterfallVideo(wfVideo);
		}

		bool bDownloadsShowVideo = GetConfigBool("AllDownloadsShowVideo", false);
		tPlayer.Get().AllDownloadsShowVideo(bDownloadsShowVideo); 
		
		m_rateAppInitialDay = GetConfigInt("RateAppInitialDay", m_rateAppInitialDay);

		// Only an unset next-rate day adopts the configured initial day; a day already moved on by
		// rating logic is kept.
		if (m_nextRateDay == 2)
		{
			m_nextRateDay = m_rateAppInitialDay;
		}
		m_rateAppRepeatDay = GetConfigInt("RateAppRepeatDay", m_rateAppRepeatDay);
		
		m_rateAppBribe = GetConfigBool("RateAppBribe", m_rateAppBribe);
		
		int oldCost = m_hintUndoPrice;
		m_hintUndoPrice = GetConfigInt("HintUndoCost", m_hintUndoPrice);
		// A price rise re-enables the "show again" prompt for that hint, so the player sees the
		// new cost.
		if (m_hintUndoPrice > oldCost)
		{
			m_bShowHints[(int)eHint.Undo] = true;
		}
		
		oldCost = m_hintShufflePrice;
		m_hintShufflePrice = GetConfigInt("HintShuffleCost", m_hintShufflePrice);
		if (m_hintShufflePrice > oldCost)
		{
			m_bShowHints[(int)eHint.Shuffle] = true;
		}
		
		oldCost = m_hintShowMovePrice;
		m_hintShowMovePrice = GetConfigInt("HintNextMoveCost", m_hintShowMovePrice);
		if (m_hintShowMovePrice > oldCost)
		{
			m_bShowHints[(int)eHint.ShowMove] = true;
		}
		
		m_bHintsShowAgain = GetConfigBool("HintsShowAgain", m_bHintsShowAgain);
		
		m_removeAdsPopUpNumClicks = GetConfigInt("RemoveAdsPopUpNumClicks", m_removeAdsPopUpNumClicks);
		m_removeAdsPopUpIapID = GetConfigString("RemoveAdsPopUpIapID", m_removeAdsPopUpIapID);
		m_bRemoveAdsEnabled = GetConfigBool("RemoveAdsEnabled", m_bRemoveAdsEnabled);
		
		m_coinBoosterMinCoins = GetConfigInt("CoinBoosterMinCoins", m_coinBoosterMinCoins);
		m_coinBoosterMinDays = GetConfigInt("CoinBoosterMinDays", m_coinBoosterMinDays);
		m_coinBoosterIapID = GetConfigString("CoinBoosterIapID", m_coinBoosterIapID);



		// Defaults to false rather than the current value, so with no server value and no cache
		// the button stays hidden.
		m_bShowLeaderboardButton = GetConfigBool("ShowLeaderboardButton", false);

		m_bPlayTutorial = GetConfigBool("PlayTutorial", m_bPlayTutorial);

		m_bEnableXPromo = GetConfigBool("EnableXPromo", m_bEnableXPromo);
		
		// The key is per platform, "PrimaryNetwork" plus the platform enum name; upper-casing
		// makes the match case-insensitive, and an unknown name keeps Facebook.
		string pNetwork = GetConfigString("PrimaryNetwork" + tProjectSettings.Get().m_platform.ToString(), "FACEBOOK");
		pNetwork = pNetwork.ToUpper();

		tSocialManager.eSocialNetwork network = tSocialManager.eSocialNetwork.Facebook;
		switch (pNetwork)
		{
		case "FACEBOOK":
			network = tSocialManager.eSocialNetwork.Facebook;
			break;
		case "GOOGLEPLUS":
			network = tSocialManager.eSocialNetwork.GooglePlus;
			break;
		case "GAMECIRCLE":
			network = tSocialManager.eSocialNetwork.GameCircle;
			break;
		case "GAMECENTER":
			network = tSocialManager.eSocialNetwork.GameCenter;
			break;
		}
		tSocialManager.Get().SetPrimaryNetwork(network);



		// Reads "IAP0", "IAP1" and so on until the first missing or empty entry. Each entry holds
		// five comma-separated fields: code, enabled flag, purchase type, coins and consumable
		// flag, e.g. "noads,1,noads,100,0".
		int iapIndex = 0;
		bool bNext = true;
		while(bNext)
		{
			string config = GetConfigString("IAP"+iapIndex.ToString(), null);
			bNext = config != null && config != string.Empty;
			if (bNext)
			{
				string[] parts = config.Split(',');
				// An entry without exactly five fields is skipped, but the index still advances so
				// later entries are read.
				if (parts.Length == 5)
				{
					string code = parts[0];
					bool bOn = parts[1] != "0";
					string purchaseType = parts[2];
					int coins = 0;
					int.TryParse(parts[3], out coins);
					bool bConsumable = parts[4] != "0";
					
					string name = string.Empty;
					// The display name is localized by purchase type, e.g. noads with 100 coins
					// gives the "No_Ads" text plus " + 100". An unknown type gets an empty name.
					switch (purchaseType)
					{
						case "noads":
						{
							name = tLocalization.Get().GetLocalizedString("No_Ads");
							if (coins > 0)
							{
								name += " + " + coins.ToString();
							}
							break;
						}
						
						case "coins":
						{
							string strCoins = tLocalization.Get().GetLocalizedString("Coins");
							name = coins.ToString() + " " + strCoins;
							break;
						}
						
						case "solvepuzzle":
						{
							name = tLocalization.Get().GetLocalizedString("SolvePuzzle");
							break;
						}
					}
					
					tIAPManager.Get().AddSku(code, bConsumable, purchaseType, name, coins, bOn);
				}
				iapIndex++;
			}
		}
		// SkusAdded is signalled only if at least one IAP entry was read.
		if (iapIndex > 0)
		{
			tIAPManager.Get().SkusAdded();
		}
	}
	
	/// <summary>
	/// A server value wins and is cached in PlayerPrefs under the same ID. Otherwise the cached
	/// value, then defaultVal, is returned, so a key once received stays in effect after the server
	/// drops it. Exceptions from TryGetValue are logged and treated as not found. A null default
	/// with no cache returns null, which callers check.
	/// </summary>
	private string GetConfigString(string ID, string defaultVal)
	{
		string s = null;
		bool bGot = false;
		try
		{
			bGot = m_config != null ? m_config.TryGetValue(ID, out s) : false;
		}
		catch (Exception e)
		{
			tLog.Log("GetConfigString exception: " + e.Message);
		}
		
		if (bGot)
		{
			PlayerPrefs.SetString(ID, s);
		}
		else
		{
			s = PlayerPrefs.GetString(ID, defaultVal);
		}

		return s;
	}

	/// <summary>
	/// Same lookup and caching order as GetConfigString, for integers.
	/// </summary>
	private int GetConfigInt(string ID, int defaultVal)
	{
		int value = 0;
		bool bGot = false;
		try
		{
			bGot = m_config != null ? m_config.TryGetValue(ID, out value) : false;
		}
		catch (Exception e)
		{
			tLog.Log("GetConfigInt exception: " + e.Message);
		}
		if (bGot)
		{
			PlayerPrefs.SetInt(ID, value);
		}
		else
		{
			value = PlayerPrefs.GetInt(ID, defaultVal);
		}

		return value;
	}
	
	/// <summary>
	/// Same lookup order as GetConfigString; the cached flag is stored as 1 or 0.
	/// </summary>
	private bool GetConfigBool(string ID, bool defaultVal)
	{
		bool b = false;
		bool bGot = false;
		try
		{
			bGot = m_config != null ? m_config.TryGetValue(ID, out b) : false;
		}
		catch (Exception e)
		{
			tLog.Log("GetConfigBool exception: " + e.Message);
		}
		if (bGot)
		{
			PlayerPrefs.SetInt(ID, b ? 1 : 0);
		}
		else
		{
			b = PlayerPrefs.GetInt(ID, defaultVal ? 1 : 0) != 0 ? true : false;
		}
		return b;
	}
}
