/*
 * Shows each connect button only while its provider's singleton reports m_bProviderEnabled and
 * hides it otherwise; the Amazon button follows tGameCircle, and Populate must be called again to
 * reflect later changes.
 */
using UnityEngine;

public class tPanelConnect : tSettingsPanel
{
	public GameObject m_facebookButton;
	public GameObject m_googleButton;
	public GameObject m_twitterButton;
	public GameObject m_amazonButton;
	public GameObject m_gameCenterButton;

	public void Populate()
	{
		m_facebookButton.SetActive(tFacebook.Get().m_bProviderEnabled);
		m_googleButton.SetActive(tGoogle.Get().m_bProviderEnabled);
		m_twitterButton.SetActive(tTwitter.Get().m_bProviderEnabled);
		m_amazonButton.SetActive(tGameCircle.Get().m_bProviderEnabled);
		m_gameCenterButton.SetActive(tGameCenter.Get().m_bProviderEnabled);
	}
}
