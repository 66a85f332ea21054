/*
 * Fills one shop row from the SKU at a given list index in tIAPManager. It shows the title and
 * store price, stores the index as the buy button's ID, and shows a coin circle when the SKU
 * grants coins. A description badge is placed right after the title for large coin packs when ads
 * can still be removed.
 */
using UnityEngine;

public class tIAPPanel : MonoBehaviour
{
	public tWideText m_coinsText = null;
	public tWideText m_titleText = null;	
	public tWideText m_descriptionText = null;
	public tWideText m_mostPopText = null;
	public tWideText m_priceText = null;
	public tButton m_buyButton = null;
	public GameObject m_coinCircle = null;
	public GameObject m_standardBG = null;
	public GameObject m_valueBG = null;
	
	public void Setup( int skuIndex )
	{
		tIAPSku sku = tIAPManager.Get().GetSku( skuIndex );
		
		m_buyButton.m_ID = skuIndex;
		m_coinCircle.SetActive( sku.m_coins > 0 );
		m_titleText.SetString( sku.m_title );
		
		// Shows the badge only for packs above 250 coins when the player has not removed ads, and
		// only if remove-ads is enabled or the platform is not Android.
		bool bShowValue = sku.m_coins > 250 && tPlayer.Get().GetNoAds() == false && ( tPlayerGame.Get().GetRemoveAdsEnabled() == true || Application.platform != RuntimePlatform.Android );
		m_descriptionText.gameObject.SetActive( bShowValue );
		if( bShowValue == true )
		{			
			Vector3 pos = m_titleText.transform.localPosition;
			// Moves the badge past the title's rendered width plus a 0.2 gap: a title at x 1 and 3
			// wide puts it at 4.2.
			pos.x += m_titleText.renderer.bounds.size.x + 0.2f;
			m_descriptionText.transform.localPosition = pos;
		}

		m_priceText.SetString( sku.m_priceString );


	}
	
	public void SetupTimedCoins()
	{
	}
	
}
