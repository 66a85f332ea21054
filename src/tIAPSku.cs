/*
 * A SKU record holds the definition given to AddSku and the store price data filled in by
 * inventory loading. The price fields are empty or null until inventory arrives.
 */
using UnityEngine;

public class tIAPSku
{
	public string m_skuID = null;
	public bool m_bConsumable = false;
	public string m_code = null;
	public string m_title = null;
	public int m_coins = 0;
	
	public string m_priceString = null;
	
	public bool m_bShowOnMenu = false;
	
	public string m_storePrice = null;
	public string m_storeCurrency = null;
	
	public tIAPSku( string skuID, bool bConsumable, string code, string title, int coins, bool bShow )
	{
		m_skuID = skuID;
		m_bConsumable = bConsumable;
		m_code = code;
		m_title = title;
		m_coins = coins;
		m_bShowOnMenu = bShow;
		
		// Starts empty so a row shows no price before inventory prices arrive.
		m_priceString = string.Empty;
	}
}
