using UnityEngine;

/// <summary>
/// Decides when tMoPub shows ads, from the ad settings the server config gives tPlayerGame, and
/// makes the offers that go with ads: rate the app, the coin booster and remove ads. The banner
/// comes up in the game and stays in the store; interstitials come on the triggers at the frequency
/// the day since install allows; no-ads stops them all.
/// </summary>
public class tAdManager : MonoBehaviour
{
	public enum eTrigger
	{
		BannerGame,
		DuringGameplay,
		PuzzleComplete,
		GoingToStore,
		CloseIAPMenu,
	}

	/// <summary>
	/// By day since install (index 0 the day of install, days past 12 use 12): an interstitial comes at
	/// every m_adLevels[day]-th trigger (0: none that day), once m_adTimes[day] seconds of play have
	/// passed since the last one. The server config sets days 1 to 12.
	/// </summary>
	public int[]	m_adLevels = { 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
	public int[]	m_adTimes = { 0, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60, 60 };
	public int		m_rateAppBribeCoins = 50;

	private enum eOffer
	{
		None,
		RateApp,
		CoinBooster,
		RemoveAds,
	}

	private tState	m_state = new tState();
	private bool	m_bNoAds = false;
	private int		m_triggers = 0;
	private float	m_playTime = 0.0f;
	private int		m_dismissedAds = 0;

	private static tAdManager s_instance = null;

	public static tAdManager Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	int Day()
	{
		int day = tPlayer.Get().GetTotalDaysForAds();
		return day < 0 ? 0 : (day > 12 ? 12 : day);
	}

	int DaysSinceInstall()
	{
		return (int)tPlayer.Get().GetTimeSinceInstall().TotalDays;
	}

	public void Trigger(eTrigger trigger)
	{
		switch (trigger)
		{
			case eTrigger.BannerGame:
				ShowBanner(!m_bNoAds && !tPlayer.Get().GetNoAds());
				break;

			case eTrigger.DuringGameplay:
				// Counts play time only: an ad never comes in the middle of a puzzle.
				m_playTime += tGameTime.Get().Delta();
				break;

			default:
				Interstitial(trigger);
				break;
		}
	}

	void ShowBanner(bool bShow)
	{
		tMoPub.Get().ShowBanner(bShow);
		tProjectSettings.Get().m_bBannersOn = bShow;
	}

	void Interstitial(eTrigger trigger)
	{
		int day = Day();
		if (m_bNoAds || tPlayer.Get().GetNoAds() || m_adLevels[day] <= 0)
		{
			return;
		}
		++m_triggers;
		if (m_triggers >= m_adLevels[day] && m_playTime >= m_adTimes[day])
		{
			tLog.Log(tLog.eType.Adverts, "Interstitial on " + trigger);
			if (tMoPub.Get().ShowInterstitial(false))
			{
				m_triggers = 0;
				m_playTime = 0.0f;
			}
		}
	}

	public void SetWaterfallBanner(string waterfall)
	{
		tLog.Log(tLog.eType.Adverts, "Banner waterfall " + waterfall);
	}

	public void SetWaterfallStatic(string waterfall)
	{
		tLog.Log(tLog.eType.Adverts, "Static waterfall " + waterfall);
	}

	public void SetWaterfallVideo(string waterfall)
	{
		tLog.Log(tLog.eType.Adverts, "Video waterfall " + waterfall);
	}

	public void EnableXPromo(bool bEnable)
	{
		tLog.Log(tLog.eType.Adverts, "Cross promotion " + (bEnable ? "on" : "off"));
	}

	public void SetNoAds(bool bNoAds)
	{
		m_bNoAds = bNoAds;
		if (bNoAds)
		{
			ShowBanner(false);
		}
	}

	public void StartPlay()
	{
		int day = Day();
		tLog.Log(tLog.eType.Adverts, "Play: day " + day + ", ad level " + m_adLevels[day] + ", ad time " + m_adTimes[day]);
	}

	public void InterstitialClosed()
	{
		tLog.Log(tLog.eType.Adverts, "No interstitial on screen");
	}

	/// <summary>
	/// After the set number of dismissed ads, the offer to remove them (when the server enables it).
	/// </summary>
	public void AdDismissed()
	{
		++m_dismissedAds;
		if (tPlayerGame.Get().GetRemoveAdsEnabled() && m_dismissedAds >= tPlayerGame.Get().GetRemoveAdsPopUpNumClicks())
		{
			m_dismissedAds = 0;
			Offer(eOffer.RemoveAds);
		}
	}

	/// <summary>
	/// Four tiles are left: the question to rate the app, from day NextRateDay, unless already rated.
	/// </summary>
	public void TriggerRateAppPopUp()
	{
		if (!tPlayerGame.Get().HasRatedGame() && DaysSinceInstall() >= tPlayerGame.Get().NextRateDay())
		{
			Offer(eOffer.RateApp);
		}
	}

	/// <summary>
	/// Before the difficulty choice: once the coins fall under the minimum, the offer of the booster.
	/// </summary>
	public void CoinBoosterPopUp()
	{
		if (tPlayer.Get().GetCoins() >= tPlayerGame.Get().GetCoinBoosterMinCoins())
		{
			tPlayerGame.Get().CoinBoosterWasAboveMinCoins(true);
		}
		else if (tPlayerGame.Get().CoinBoosterWasAboveMinCoins() && DaysSinceInstall() >= tPlayerGame.Get().GetCoinBoosterMinDays())
		{
			tPlayerGame.Get().CoinBoosterWasAboveMinCoins(false);
			Offer(eOffer.CoinBooster);
		}
	}

	void Offer(eOffer offer)
	{
		if (m_state.GetMain() == (int)eOffer.None)
		{
			m_state.SetMain((int)offer);
		}
	}

	void Update()
	{
		m_state.Update();
		if (m_state.GetMain() == (int)eOffer.None)
		{
			return;
		}

		string[] ids = { null, "RateApp", "CoinBooster", "RemoveAds" };
		string id = ids[m_state.GetMain()];
		switch (m_state.GetSub())
		{
			case 0:
			{
				string text = tLocalization.Get().GetLocalizedString(id + "Text");
				if (m_state.GetMain() == (int)eOffer.RateApp && tPlayerGame.Get().GetRateAppBribe())
				{
					text = string.Format(tLocalization.Get().GetLocalizedString("RateAppBribeText"), m_rateAppBribeCoins);
				}
				tMessageBox.Get().Open(tMessageBox.eType.YesNo, tLocalization.Get().GetLocalizedString(id + "Title"), text, false);
				m_state.IncSub();
				break;
			}

			case 1:
				if (tMessageBox.Get().GetResult() != tMessageBox.eButtonID.None)
				{
					tMessageBox.Get().Close();
					bool bYes = tMessageBox.Get().GetResult() == tMessageBox.eButtonID.Yes;
					tFlurry.Get().LogEvent(id + (bYes ? "Yes" : "No"));
					Answer((eOffer)m_state.GetMain(), bYes);
					tPlayer.Get().Save();
					m_state.SetMain((int)eOffer.None);
				}
				break;
		}
	}

	void Answer(eOffer offer, bool bYes)
	{
		switch (offer)
		{
			case eOffer.RateApp:
				if (bYes)
				{
					tPlayerGame.Get().HasRatedGame(true);
					tLog.Log(tLog.eType.Info, "Rate the app: store page of " + tProjectSettings.Get().GetBundleIdentifier());
					if (tPlayerGame.Get().GetRateAppBribe())
					{
						tPlayer.Get().AddCoins(m_rateAppBribeCoins);
					}
				}
				else
				{
					tPlayerGame.Get().NextRateDay(DaysSinceInstall() + tPlayerGame.Get().GetRateAppRepeatDay());
				}
				break;

			case eOffer.CoinBooster:
				if (bYes)
				{
					Buy(tPlayerGame.Get().GetCoinBoosterIapID());
				}
				break;

			case eOffer.RemoveAds:
				if (bYes)
				{
					Buy(tPlayerGame.Get().GetRemoveAdsPopUpIapID());
				}
				break;
		}
	}

	/// <summary>
	/// Buys the offered SKU; one the server config has not listed opens the coin dialog instead.
	/// </summary>
	void Buy(string skuID)
	{
		if (tIAPManager.Get().GetSkuFromID(skuID) != null)
		{
			tIAPManager.Get().PurchaseItem(skuID);
		}
		else
		{
			tIAPDialog.Get().Open();
		}
	}
}
