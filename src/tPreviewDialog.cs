/*
 * Shows a store pack in a singleton dialog and, once the player takes it, downloads it with a
 * progress bar, launches it and closes. Update runs two state machines each frame: m_state for the
 * dialog flow and m_fadeState for an overlay that cross-fades between the preview, login and share
 * panels. Open must set the store item before any state that reads it runs. Button callbacks
 * mostly set a state, and Update acts on it in later frames.
 */
using UnityEngine;
using System;

public class tPreviewDialog : MonoBehaviour
{
	public 		tWideText 	      m_packNameObj;
	public 		tWideText         m_packDesc1Obj;
	public 		tWideText         m_packDesc2Obj;
	public 		tWideText 	      m_packPriceText;
	public    GameObject        m_previewPic;
	public    GameObject        m_previewSet;
	public    GameObject        m_facebookSet;
	public    GameObject        m_shareSet;
	public    GameObject        m_panelFade;
	public    GameObject        m_buttonGetPack;
	public    tWideText         m_adPlaysText;
	public    GameObject        m_sharePicObj;
	public    tWideText         m_shareNameObj;
	public    Animator          m_descriptionRoot;
	public    Animator          m_progressRoot;
	public    tWideText         m_percentText;
	public    GameObject        m_percentBar;

	private   GameObject        m_fromPanel = null;
	private   GameObject        m_toPanel = null;	
	private   float             m_fadeInTime = 0.3f;
	private   float             m_fadeOutTime = 0.3f;
	private   tStoreItem        m_storeItem = null;
	private   tState            m_state = new tState();
	private   tState            m_fadeState = new tState();
	/// <summary>
	/// True for a redownload. Open then goes straight to Downloading, and the flag is passed on to
	/// tPackManager.StartPackDownload.
	/// </summary>
	private   bool              m_bReload = false;
	private   bool              m_bPlayAdvert = false;
	private   bool              m_bAdStarted = false;
	/// <summary>
	/// Seconds spent waiting for the advert, capped at 60. It is forced to 60 once the advert is
	/// shown or fails, so it then counts as a full half of the progress bar.
	/// </summary>
	private   float             m_adLoadTime = 0f;
	private   float             m_adPlayTime = 0;
	
	private enum eFadeState
	{
		Open,
		FadePanelIn,
		Swap,
		FadePanelOut
	}
	public enum eState
	{
		Closed,
		Open,
		Downloading,
		CantAfford,
	}
	private static tPreviewDialog	s_instance = null;
	public static tPreviewDialog Get()
	{
		return s_instance;
	}

	void Awake()
	{  
		s_instance = this;
		m_descriptionRoot.Play("SquishOn");
		m_progressRoot.Play("SquishOff");
		this.gameObject.SetActive(false);
	}
	void Update () 
	{
		m_state.Update();
		switch( (eState)m_state.GetMain() )
		{
		case eState.Closed:
			// The object stays active for a second after closing, so the SlideOff trigger set by
			// Close or AnimateOff can play before it is hidden.
			if( m_state.GetTime() > 1f )
			{
				this.gameObject.SetActive(false);
			}
			break;
		case eState.Open:
			Populate();
			break;
		case eState.Downloading:
			Populate();
			switch( m_state.GetSub() )
			{
			// Runs once. It swaps the description for the progress bar and starts the download. It
			// fades to the login panel when no network is signed in, or to the share panel on
			// Facebook; any other network keeps the preview.
			case 0:
				m_descriptionRoot.SetTrigger("SquishOff");
				m_progressRoot.SetTrigger("SquishOn");
				m_buttonGetPack.SetActive(false);
				tPackManager.Get().StartPackDownload(m_storeItem.GetPackID(), m_bReload);
				if( tSocialManager.Get().GetCurrentNetwork() == tSocialManager.eSocialNetwork.None )
				{
					SwapPanels(m_previewSet, m_facebookSet);
				}
				else if( tSocialManager.Get().GetCurrentNetwork() == tSocialManager.eSocialNetwork.Facebook )
				{
					SwapPanels(m_previewSet, m_shareSet);
				}
				m_state.IncSub();
				break;
			case 1:
				// While the advert is pending, its wait time grows with game time. A cached advert
				// is shown at once, and a failed load drops the advert, so progress then tracks
				// the download only.
				if( m_bPlayAdvert && !m_bAdStarted )
				{
					m_adLoadTime += tGameTime.Get().Delta();
					if( m_adLoadTime > 60f )
					{
						m_adLoadTime = 60f;
					}
					if( tMoPub.Get().HasAdCached() )
					{
						m_adLoadTime = 60f;
						m_adPlayTime = 0f;
						tMoPub.Get().ShowInterstitial(false);
						m_bAdStarted = true;
					}
					else if( tMoPub.Get().LoadFailed() )
					{
						m_adLoadTime = 60f;
						m_bPlayAdvert = false;
					}
				}
				float fraction = m_storeItem.GetDownloadFraction();
				if( m_bPlayAdvert )
				{
					// Download and advert wait count half each. A half-done download after 30
					// seconds of waiting shows 50%, and once the advert has started, a 0.4
					// download shows 70%.
					float adFraction = m_adLoadTime/60f;
					fraction = (fraction + adFraction) * 0.5f;
				}
				m_percentText.SetString( ((int)(fraction*100f)).ToString() + "%" );
				m_percentBar.transform.localScale = new Vector3(fraction,1f,1f);
				// With an advert, the step ends only after the advert has started, has played for
				// over 2 seconds, and the download is complete.
				if( m_bPlayAdvert )
				{
					if( m_bAdStarted )
					{
						m_adPlayTime += tGameTime.Get().Delta();
						if( m_adPlayTime > 2f && fraction >= 1f ) // min 2 seconds on advert
						{
							m_state.IncSub();
						}
					}
				}
				else
				{
					if( fraction >= 1f )
					{
						m_state.IncSub();
					}
				}
				break;
			// Restores the description view, hands the pack to the store scene and closes, which
			// puts the state back to Closed.
			case 2:
				m_descriptionRoot.SetTrigger("SquishOn");
				m_progressRoot.SetTrigger("SquishOff");
				tStoreScene.Get().LaunchPack(m_storeItem.GetPackID());
				Close();
				break;
			}
			break;
		case eState.CantAfford:
			switch( m_state.GetSub() )
			{
			// Case 0 slides the dialog off and opens the not-enough-coins message. Case 1 polls
			// that message each frame; any button closes it, opens tIAPDialog and closes this
			// dialog.
			case 0:
				AnimateOff();
				string title = tLocalization.Get().GetLocalizedString("Purchasing...");
				string message = tLocalization.Get().GetLocalizedString("IAP_NotEnoughCoins");
				tMessageBox.Get().Open(tMessageBox.eType.Ok,title,message,false);
				m_state.IncSub();
				break;
			case 1:
				if( tMessageBox.Get().GetResult() != tMessageBox.eButtonID.None )
				{
					tMessageBox.Get().Close();
					tIAPDialog.Get().Open();
					m_state.SetMain( (int)eState.Closed );
				}
				break;
			}
			break;
		}
		UpdateFade();
	}
	/// <summary>
	/// Resets the panels, fade and item for a new pack. An advert plays for a free pack, or when
	/// the player has every download show video, unless this is a reload or the player has no-ads.
	/// A reload starts downloading at once with the Get button hidden.
	/// </summary>
	public void Open(tStoreItem storeItem, bool bReload)
	{
		m_previewSet.SetActive(true);
		m_buttonGetPack.SetActive(!bReload);
		m_facebookSet.SetActive(false);
		m_shareSet.SetActive(false);
		m_fadeState.SetMain( (int)eFadeState.Open );
		m_storeItem = storeItem;
		m_bReload = bReload;
		this.gameObject.SetActive(true);
		this.transform.position = Vector3.zero;
		Animator animator = this.GetComponent<Animator>();
		animator.SetTrigger("SlideOn");
		m_descriptionRoot.Play("SquishOn");
		m_progressRoot.Play("SquishOff");
		
		m_bPlayAdvert = (m_storeItem.IsFree() || tPlayer.Get().AllDownloadsShowVideo()) && !bReload && !tPlayer.Get().GetNoAds(); 
		m_adPlaysText.gameObject.SetActive(m_bPlayAdvert);
		if( bReload )
		{
			m_state.SetMain( (int)eState.Downloading );
		}
		else 
		{
			if( m_bPlayAdvert )
			{
				// Advert state is reset only when an advert will play. Caching starts now so the
				// video may be ready when the download begins.
				m_bAdStarted = false;
				m_adLoadTime = 0;
				tMoPub.Get().ForceCacheVideo();
			}
			m_state.SetMain( (int)eState.Open );
		} 
	}
	public void Close()
	{
		AnimateOff();
		m_state.SetMain( (int)eState.Closed );
	}
	private void AnimateOff()
	{
		Animator animator = this.GetComponent<Animator>();
		animator.SetTrigger("SlideOff");
	}
	////////////////////////////////////////////////////
	//Button Callbacks
	///////////////////////////////////////////////////
	private void OnButtonCloseClicked(tButton button) 
	{ tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
	  tMoPub.Get().CacheInterstitial();
	  Close(); 
	}
	/// <summary>
	/// Ignored outside Open, so presses during a download or the coins message do nothing. Free
	/// packs cost 0 from GetCoins, so they always pass the check.
	/// </summary>
	private void OnButtonGetPackClicked(tButton button) 
	{  
		if( m_state.GetMain() == (int)eState.Open )
		{
			tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
			if( tPlayer.Get().GetCoins() >= m_storeItem.GetCoins() )
			{
				tFlurry.Get().LogEvent("PackBought");
				m_state.SetMain((int)eState.Downloading); 
			}
			else
			{
				m_state.SetMain((int)eState.CantAfford);
			}
		}
	}
	private void OnButtonLoginClicked(tButton button)
	{
		tStoreSound.Get().PlaySFX(tStoreSound.eSfx.Select);
		tTopPanel.Get().Login(tSocialManager.eSocialNetwork.Facebook);
		SwapPanels(m_facebookSet,m_previewSet);
	}
	private void OnButtonShareClicked(tButton button)
	{
		tFacebook.Get().SharePack(m_storeItem);
		SwapPanels(m_shareSet,m_previewSet);
	}
	//////////////////////////////////////////////////
	public void Populate()
	{
		m_packNameObj.SetString(m_storeItem.GetTitle());
		m_shareNameObj.SetString(m_storeItem.GetTitle());
		string [] desc = m_storeItem.GetDescription().Split('|');
		string firstLine = string.Empty;
		string rest = string.Empty;
		if( desc.Length > 0 )
		{
			firstLine = desc[0];
		}
		for( int i = 1; i < desc.Length; i++ )
		{
			rest += desc[i];
			if( i < desc.Length-1 )
			{
				rest += "\n";
			}
		}
		m_packDesc1Obj.SetString(firstLine);
		m_packDesc2Obj.SetString(rest);
		m_previewPic.renderer.material.mainTexture = m_storeItem.GetPreview();
		m_sharePicObj.renderer.material.mainTexture = m_storeItem.GetPreview();
		int price = m_storeItem.GetCoins();
		// A price of 0 or less, which GetCoins returns for every free pack, shows the localized
		// FREE text.
		string priceStr = (price<=0) ? tLocalization.Get().GetLocalizedString("FREE") : price.ToString();
		m_packPriceText.SetString(priceStr);
	}
	/// <summary>
	/// Open hides the overlay at alpha 0 and idles. FadePanelIn raises alpha to 1 over
	/// m_fadeInTime. Swap exchanges the panels in one frame while the overlay is opaque.
	/// FadePanelOut lowers alpha back to 0 and returns to Open. A negative tween marks the end of a
	/// fade.
	/// </summary>
	private void UpdateFade()
	{
		m_fadeState.Update();
		switch( (eFadeState)m_fadeState.GetMain() )
		{
		case eFadeState.Open:
			Color nextColor;
			switch( m_fadeState.GetSub() )
			{
			case 0:
				m_panelFade.SetActive(false);
				nextColor = m_panelFade.renderer.material.GetColor("_Color");
				nextColor.a = 0f;
				m_panelFade.renderer.material.SetColor("_Color",nextColor);
				m_fadeState.IncSub();
				break;
			case 1: // sitting
				break;
			}
			break;
		case eFadeState.FadePanelIn:
			if( m_fadeState.GetSub() == 0 )
			{
				m_panelFade.SetActive(true);
				m_fadeState.IncSub();
			}
			float tween = tUtils.Tween(m_fadeState.GetTime(),m_fadeInTime);
			if( tween < 0f )
			{
				tween = 1f;
				m_fadeState.SetMain( (int)eFadeState.Swap );
			}
			nextColor = m_panelFade.renderer.material.GetColor("_Color");
			nextColor.a = tween;
			m_panelFade.renderer.material.SetColor("_Color",nextColor);
			break;
		case eFadeState.Swap:
			m_fromPanel.SetActive(false);
			m_toPanel.SetActive(true);
			m_fadeState.SetMain( (int)eFadeState.FadePanelOut );
			break;
		case eFadeState.FadePanelOut:
			tween = tUtils.Tween(m_fadeState.GetTime(),m_fadeOutTime);
			if( tween < 0f )
			{
				tween = 1f;
				m_fadeState.SetMain( (int)eFadeState.Open );
			}
			nextColor = m_panelFade.renderer.material.GetColor("_Color");
			nextColor.a = 1-tween;
			m_panelFade.renderer.material.SetColor("_Color",nextColor);
			break;
		}
	}
	private void SwapPanels( GameObject fromPanel, GameObject toPanel )
	{
		m_fromPanel = fromPanel;
		m_toPanel = toPanel;
		m_fadeState.SetMain( (int)eFadeState.FadePanelIn );
	}
}
