/*
 * Runs in-app billing through OpenIAB as a per-frame state machine kept in m_state. It has a main
 * state from eState and numbered sub-steps inside Connect, Purchase and Restore. Game code
 * registers SKUs with AddSku, then calls SkusAdded and InitializeBilling. The manager then maps
 * SKU IDs to store IDs, initializes OpenIAB, queries inventory to re-grant owned items and read
 * prices, and settles in Idle. Each request clears shared success and fail flags; the
 * OpenIABEventManager callbacks set them, and Update polls them to move on. Failures lead back to
 * Connect, at once from Error or after 30 seconds in Unsupported.
 */
using UnityEngine;
using System.Collections.Generic;

public class tIAPManager : MonoBehaviour
{
	public const bool s_bEnableRestoreButton = false;

	/// <summary>
	/// Registers this object as the instance returned by Get and keeps it across scene loads. If a
	/// second manager wakes, it replaces the first as the instance.
	/// </summary>
	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad( gameObject );
	}

	void Update()
	{		
		// Ticks m_state first, so the GetTime checks below see this frame's elapsed time.
		m_state.Update();

		switch( (eState)m_state.GetMain() )
		{
			case eState.Dormant:
				break;

			case eState.Init:
				// Billing starts only after game code has called SkusAdded and m_state reports
				// more than 10 seconds in Init. This keeps MapSkus from running on an incomplete
				// SKU list.
				if( m_bSkusAdded == true && m_state.GetTime() > 10.0f )
				{
					// Store IDs are mapped here, before Connect's first step calls OpenIAB.init.
					MapSkus();
					m_state.SetMain( (int)eState.Connect );
				}
				break;

			case eState.Connect:				
				UpdateInitializing();
				break;

			case eState.Idle:
				break;

			case eState.Purchase:
				UpdatePurchase();
				break;

			case eState.Restore:
				UpdateRestore();
				break;			

			case eState.Error:
				// Error holds no wait of its own: the next frame restarts the whole Connect
				// sequence from OpenIAB.init.
				m_state.SetMain( (int)eState.Connect );
				break;

			case eState.Unsupported:
				// Unsupported waits 30 seconds of m_state time before trying Connect again. Both a
				// failed inventory query and an inventory with no priced SKUs lead here.
				if( m_state.GetTime() > 30.0f )
					m_state.SetMain( (int)eState.Connect );
				break;

		}
	}	

	public enum eState
	{
		Dormant = 0,
		Init,
		Connect,
		Idle,
		Purchase,
		Restore,
		Error,
		Unsupported
	}
	
	
	private static tIAPManager s_instance = null;

	/// <summary>
	/// Set only by SkusAdded; it gates the move out of Init.
	/// </summary>
	private bool m_bSkusAdded = false;
	/// <summary>
	/// Set by billingSupportedEvent and never cleared here. A later reconnect therefore passes
	/// Connect's step 1 without waiting for the event again.
	/// </summary>
	private bool m_bInitialized = false;

	/// <summary>
	/// These two flags are shared by inventory, purchase, consume and restore requests. Each
	/// request clears both before it is issued, so a result left over from an earlier request is
	/// not mistaken for its own.
	/// </summary>
	private bool m_bRequestSuccess = false;
	private bool m_bRequestFail = false;

	private OnePF.Inventory m_inventoryResponse = null;
	private OnePF.Purchase m_purchase = null;

	/// <summary>
	/// The SKU chosen in PurchaseItem; the Purchase steps read its m_skuID for the request and for
	/// logging.
	/// </summary>
	private tIAPSku m_purchaseSku = null;

	private List<tIAPSku> m_skus = new List<tIAPSku>();

	private string _label = string.Empty;
	
	private tState m_state = new tState();

	public int GetNumSkus()
	{
		return m_skus.Count;
	}

	public tIAPSku GetSku( int index )
	{
		return m_skus[index];
	}

	public void SkusAdded()
	{
		m_bSkusAdded = true;
	}

	/// <summary>
	/// True only in Idle, which is reached after a successful inventory load, a finished purchase
	/// or a successful restore.
	/// </summary>
	public bool IsReady()
	{
		return ( m_state.GetMain() == (int)eState.Idle );
	}

	
	public static tIAPManager Get()
	{
		return s_instance;
	}

	/// <summary>
	/// Only moves the state to Init; the real work waits in Update until SkusAdded has been called
	/// and the Init delay has passed.
	/// </summary>
	public void InitializeBilling()
	{					
		m_state.SetMain( (int)eState.Init );
	}

	/// <summary>
	/// Sub-step 0 configures and starts OpenIAB, 1 waits for billingSupportedEvent, 2 waits 3
	/// seconds then queries inventory, and 3 waits for the inventory result.
	/// </summary>
	void UpdateInitializing()
	{
		switch( m_state.GetSub() )
		{
			case 0:
			{
				tLog.Log( tLog.eType.IAP, "IAP Initializing: Start" );

				string publicKey = tProjectSettings.Get().m_publicKey;			

				OnePF.Options options = new OnePF.Options();
				options.checkInventoryTimeoutMs = 20000;
				options.discoveryTimeoutMs = 10000;
				// Automatic inventory checking is off; inventory is requested explicitly in step 2
				// through QueryInventory.
				options.checkInventory = false;
				options.verifyMode = OnePF.OptionsVerifyMode.VERIFY_ONLY_KNOWN;

				switch( tProjectSettings.Get().m_platform )
				{
					case tProjectSettings.ePlatform.Google:
						options.prefferedStoreNames = new [] { OnePF.OpenIAB_Android.STORE_GOOGLE };
						// Only the Android store branch gets a public key in storeKeys; the other
						// platforms set just the preferred store name.
						options.storeKeys = new Dictionary<string, string> { { OnePF.OpenIAB_Android.STORE_GOOGLE, publicKey } };
						break;

					case tProjectSettings.ePlatform.iOS:
				
						options.prefferedStoreNames = new [] { OnePF.OpenIAB_iOS.STORE };
						break;
					
					case tProjectSettings.ePlatform.Amazon:
						options.prefferedStoreNames = new [] { OnePF.OpenIAB_Android.STORE_AMAZON };
						break;
				}					

				// Clears a failure left by an earlier attempt, such as billingNotSupportedEvent,
				// before init runs again.
				m_bRequestFail = false;

				tLog.Log( tLog.eType.IAP, "IAP Initializing: OpenIAB init" );
				OnePF.OpenIAB.init( options );

				m_state.IncSub();
			}
			break;
							
			case 1:
				if( m_bInitialized == true )
				{
					// Resets m_state's timer so that step 2's 3-second wait counts from the moment
					// billing was confirmed.
					m_state.SetTime( 0.0f );
					m_state.IncSub();
				}

				break;

			case 2:
				if( m_state.GetTime() > 3.0f )
				{
					QueryInventory();
					m_state.IncSub();
				}

				break;

			case 3:
				// With neither flag set, this step keeps waiting; billingNotSupportedEvent or
				// queryInventoryFailedEvent ends it through the fail flag.
				if( m_bRequestSuccess == true )
				{					
					HandleInventoryResponse();
				}
				else if( m_bRequestFail == true )
				{
					m_state.SetMain( (int)eState.Unsupported );
				}
				break;
		}								
	}

	/// <summary>
	/// Sub-step 0 starts the purchase, 1 grants it, 2 and 3 consume consumables, 10 finishes in
	/// Idle and 20 ends in Error.
	/// </summary>
	void UpdatePurchase()
	{
		switch( m_state.GetSub() )
		{
			case 0:	
				tFlurry.Get().LogEvent( "StartPurchase_" + m_purchaseSku.m_skuID );				
				tLog.Log( tLog.eType.IAP, "PurchaseItem " + m_purchaseSku.m_skuID );
				
				m_bRequestSuccess = false;
				m_bRequestFail = false;
				OnePF.OpenIAB.purchaseProduct( m_purchaseSku.m_skuID, string.Empty );

				m_state.IncSub();
				break;

			case 1:
				if( m_bRequestSuccess == true )
				{				
					tFlurry.Get().LogEvent( "CompletePurchase_" + m_purchaseSku.m_skuID );
					
					// The granted SKU comes from the purchase the store reported, not from
					// m_purchaseSku. An ID the manager does not know goes to step 20 and grants
					// nothing.
					tIAPSku sku = GetSkuFromID( m_purchase.Sku );
					
					if( sku != null )
					{						
						tPlayerGame.Get().HandleIAP( sku );
		
						// Consumables go on to step 2 to be consumed after they are granted.
						// Non-consumables skip straight to step 10.
						if( sku.m_bConsumable == true )					
							m_state.IncSub();				
						else									
							m_state.SetSub( 10 );
					}
					else
					{
						m_state.SetSub( 20 );
					}
				}
				
				// Checked after the success branch, so if both flags are set in the same frame,
				// Error wins over the sub-step chosen above.
				if( m_bRequestFail == true )
					m_state.SetMain( (int)eState.Error );

				break;

			case 2:			
				tLog.Log( tLog.eType.IAP, "ConsumeItem " + m_purchaseSku.m_skuID );

				m_bRequestSuccess = false;
				m_bRequestFail = false;
				// Uses the Purchase object from purchaseSucceededEvent;
				// consumePurchaseSucceededEvent later replaces m_purchase with the consumed one.
				OnePF.OpenIAB.consumeProduct( m_purchase );			

				m_state.IncSub();
				break;

			case 3:
				if( m_bRequestSuccess == true )				
					m_state.SetSub( 10 );

				if( m_bRequestFail == true )				
					m_state.SetMain( (int)eState.Error );

				break;				
				
			case 10:
				m_state.SetMain( (int)eState.Idle );
				break;

			case 20:
				m_state.SetMain( (int)eState.Error );
				break;

		}
	}

	/// <summary>
	/// Shows an info box, starts a store restore, and closes the box on success, failure or
	/// timeout. Items restored along the way are granted one by one by transactionRestoredEvent.
	/// </summary>
	void UpdateRestore()
	{		
		switch( m_state.GetSub() )
		{
			case 0:
				tFlurry.Get().LogEvent( "Restore Purchases" );
								
				tLog.Log( tLog.eType.IAP, "Restore Purchases start" );

				string title = tLocalization.Get().GetLocalizedString( "GameTitle" );
				string text = tLocalization.Get().GetLocalizedString( "Restoring..." );
				tMessageBox.Get().Open( tMessageBox.eType.Info, title, text, false );
	
				m_bRequestSuccess = false;
				m_bRequestFail = false;

				OnePF.OpenIAB.restoreTransactions();
				m_state.IncSub();
				break;

			case 1:
				// The 30-second limit is measured by m_state's timer, so a restore that never
				// reports back still closes the box. Timeout and failure both count as errors.
				if( m_bRequestSuccess == true || m_bRequestFail == true || m_state.GetTime() > 30.0f )
				{
					tMessageBox.Get().Close();

					if( m_bRequestSuccess == true )
						m_state.SetMain( (int)eState.Idle );
					else
						m_state.SetMain( (int)eState.Error );
				}
				break;
		}
	}

	/// <summary>
	/// Adds a new SKU or updates one with the same ID in place. An updated entry keeps its store
	/// price fields and its position in the list.
	/// </summary>
	public void AddSku( string skuID, bool bConsumable, string code, string title, int coins, bool bShow )
	{
		tLog.Log( tLog.eType.IAP, "AddSku: " + skuID + ", " + title );

		int index = -1;
		for( int i = 0; i < m_skus.Count; i++ )
		{
			if( skuID == m_skus[i].m_skuID )
			{
				index = i;
				break;
			}
		}


		if( index != -1 )
		{
			m_skus[index].m_bConsumable = bConsumable;
			m_skus[index].m_code = code;
			m_skus[index].m_title = title;
			m_skus[index].m_coins = coins;
			m_skus[index].m_bShowOnMenu = bShow;		
		}
		else
		{			
			tIAPSku newSku = new tIAPSku( skuID, bConsumable, code, title, coins, bShow );
			m_skus.Add( newSku );
		}		
	}

	/// <summary>
	/// Gives each SKU a store ID of the project prefix, a dot, then the SKU ID: prefix p and ID
	/// coins1 become p.coins1. A platform other than the three listed maps nothing.
	/// </summary>
	void MapSkus()
	{
		int numSkus = GetNumSkus();
		tLog.Log( tLog.eType.IAP, "Mapping " + numSkus + " Skus" );

		string prefix = tProjectSettings.Get().GetIapSkuPrefix();

		for( int i = 0; i < numSkus; i++ )
		{			
			string skuID = GetSku(i).m_skuID;
			tLog.Log( tLog.eType.IAP, "Map " + i + ": " + skuID + " - " + prefix + "." + skuID );

			switch( tProjectSettings.Get().m_platform )
			{
				case tProjectSettings.ePlatform.Google:
					OnePF.OpenIAB.mapSku( skuID, OnePF.OpenIAB_Android.STORE_GOOGLE, prefix + "." + skuID );				
					break;

				case tProjectSettings.ePlatform.iOS:
					OnePF.OpenIAB.mapSku( skuID, OnePF.OpenIAB_iOS.STORE, prefix + "." + skuID );				
					break;
				
				case tProjectSettings.ePlatform.Amazon:
					OnePF.OpenIAB.mapSku( skuID, OnePF.OpenIAB_Android.STORE_AMAZON, prefix + "." + skuID );				
					break;
			}
		}
	}

	
	/// <summary>
	/// Asks for details of every registered SKU, in list order, by its internal ID.
	/// </summary>
	void QueryInventory()
	{
		int numSkus = GetNumSkus();
		
		tLog.Log( tLog.eType.IAP, "QueryInventory (" + numSkus + ")" );

		string[] skus = new string[ numSkus ];

		for( int i = 0; i < numSkus; i++ )
		{
			skus[i] = GetSku(i).m_skuID;
			tLog.Log( tLog.eType.IAP, i + ": " + skus[i] );
		}
		
		m_bRequestSuccess = false;
		m_bRequestFail = false;
		// The old response is dropped so that HandleInventoryResponse only reads the one delivered
		// for this query.
		m_inventoryResponse = null;
		
		OnePF.OpenIAB.queryInventory( skus );
	}

	/// <summary>
	/// skuID must match a SKU added with AddSku, because the Purchase steps read
	/// m_purchaseSku.m_skuID. The state changes at once, abandoning any step already under way.
	/// </summary>
	public void PurchaseItem( string skuID )
	{		
		m_purchaseSku = GetSkuFromID( skuID );
		m_state.SetMain( (int)eState.Purchase );
	}

	public void RestorePurchases()
	{
		m_state.SetMain( (int)eState.Restore );
	}

	/// <summary>
	/// Called from Connect's last step on success. It re-grants owned SKUs and copies store prices,
	/// then picks Idle or Unsupported.
	/// </summary>
	void HandleInventoryResponse()
	{
		if( m_inventoryResponse != null )
		{
			//Restore Items
			List<string> ownedSkus = m_inventoryResponse.GetAllOwnedSkus();
			// Owned SKUs are granted through HandleIAP on every successful inventory load,
			// including each reconnect.
			foreach( string skuID in ownedSkus )
			{
				tIAPSku sku = GetSkuFromID( skuID );
				if( sku != null )
				{
					tLog.Log( tLog.eType.IAP, "Restoring purchase " + sku.m_title );
					tPlayerGame.Get().HandleIAP( sku );
				}
			}

			List<OnePF.Purchase> purchases = m_inventoryResponse.GetAllPurchases();
			foreach( OnePF.Purchase purchase in purchases )
			{				
			}
		
			//Get Prices
			List<OnePF.SkuDetails> skus = m_inventoryResponse.GetAllAvailableSkus();
			int numPriced = 0;
			foreach( OnePF.SkuDetails sku in skus )
			{
				tIAPSku iapSku = GetSkuFromID( sku.Sku );
				if( iapSku != null )
				{				
					// The store's price string fills both m_storePrice and the displayed
					// m_priceString.
					iapSku.m_storePrice = sku.Price;
					iapSku.m_storeCurrency = sku.CurrencyCode;
					iapSku.m_priceString = sku.Price;
					
					numPriced++;
				}				
			}
			
			// Billing counts as ready when at least one known SKU got a price. For example, three
			// store entries with one matching a registered ID give numPriced 1, which leads to
			// Idle.
			if( numPriced > 0 )
			{
				m_state.SetMain( (int)eState.Idle );
			}
			else
			{
				m_state.SetMain( (int)eState.Unsupported );
			}
		}
		else
		{
			m_state.SetMain( (int)eState.Unsupported );
		}
		
	}

	/// <summary>
	/// A linear search using ordinal string equality; it returns null when no SKU matches.
	/// </summary>
	public tIAPSku GetSkuFromID( string skuID )
	{
		for( int i = 0; i < GetNumSkus(); i++ )
		{
			if( skuID == m_skus[i].m_skuID )
				return m_skus[i];	
		}

		return null;
	}

	/// <summary>
	/// Counts the SKUs flagged to show on the menu.
	/// </summary>
	public int GetNumDisplaySkus()
	{
		int numDisplaySkus = 0;
		for( int i = 0; i < GetNumSkus(); i++ )
		{
			if( m_skus[i].m_bShowOnMenu == true )
				numDisplaySkus++;
		}

		return numDisplaySkus;
	}

	/// <summary>
	/// Turns a menu position into a list index. With show flags [false, true, true], index 1
	/// returns 2. An index past the shown SKUs returns 0.
	/// </summary>
	public int GetDisplaySkuIndex( int index )
	{
		int displayIndex = 0;
		for( int i = 0; i < GetNumSkus(); i++ )
		{
			if( m_skus[i].m_bShowOnMenu == true )
			{
				if( displayIndex == index )
					return i;

				displayIndex++;
			}
		}

		return 0;
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable. The handlers only record results and flags, and
	/// Update acts on them.
	/// </summary>
	void OnEnable()
	{
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		OpenIABEventManager.transactionRestoredEvent += transactionRestoredEvent;
		OpenIABEventManager.restoreSucceededEvent += restoreSucceededEvent;
		OpenIABEventManager.restoreFailedEvent += restoreFailedEvent;
	}
	
	void OnDisable()
	{
		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		OpenIABEventManager.transactionRestoredEvent -= transactionRestoredEvent;
		OpenIABEventManager.restoreSucceededEvent -= restoreSucceededEvent;
		OpenIABEventManager.restoreFailedEvent -= restoreFailedEvent;
	}
	
	/// <summary>
	/// This flag is what Connect's step 1 waits for.
	/// </summary>
	private void billingSupportedEvent()
	{
		m_bInitialized = true;		
		tLog.Log( tLog.eType.IAP, "billingSupportedEvent" );
	}
	
	/// <summary>
	/// Sets the state straight to Unsupported and raises the fail flag, which also ends Connect's
	/// step 3 if it is waiting.
	/// </summary>
	private void billingNotSupportedEvent( string error )
	{
		tLog.Log( tLog.eType.IAP, "billingNotSupportedEvent: " + error );	
		m_state.SetMain( (int)eState.Unsupported );
		m_bRequestFail = true;
	}
	private void queryInventorySucceededEvent( OnePF.Inventory inventory )
	{
		tLog.Log( tLog.eType.IAP, "queryInventorySucceededEvent: " + inventory );
		m_inventoryResponse = inventory;
		m_bRequestSuccess = true;
	}
		
	private void queryInventoryFailedEvent( string error )
	{
		tLog.Log( tLog.eType.IAP, "queryInventoryFailedEvent: " + error );	
		m_bRequestFail = true;		
	}
	
	private void purchaseSucceededEvent( OnePF.Purchase purchase )
	{
		tLog.Log( tLog.eType.IAP, "purchaseSucceededEvent: " + purchase );
		m_purchase = purchase;		
		m_bRequestSuccess = true;
	}
	
	private void purchaseFailedEvent( int errorCode, string errorMessage )
	{
		Debug.Log( "purchaseFailedEvent: " + errorMessage );
		m_bRequestFail = true;
	}
	
	private void consumePurchaseSucceededEvent( OnePF.Purchase purchase )
	{		
		tLog.Log( tLog.eType.IAP, "consumePurchaseSucceededEvent: " + purchase );
		m_purchase = purchase;
		m_bRequestSuccess = true;
	}
	
	private void consumePurchaseFailedEvent( string error )
	{		
		tLog.Log( tLog.eType.IAP, "consumePurchaseFailedEvent: " + error );
		m_bRequestFail = true;
	}

	/// <summary>
	/// Grants each restored SKU as it is reported, whatever the current state; IDs the manager does
	/// not know are ignored.
	/// </summary>
	private void transactionRestoredEvent( string skuID )
	{
		tLog.Log( tLog.eType.IAP, "transactionRestoredEvent: " + skuID );
		tIAPSku sku = GetSkuFromID( skuID );
		if( sku != null )
			tPlayerGame.Get().HandleIAP( sku );
	}	
	
	private void restoreSucceededEvent()
	{
		tLog.Log( tLog.eType.IAP, "restoreSucceededEvent" );
		m_bRequestSuccess = true;
	}
	
	private void restoreFailedEvent( string error )
	{
		tLog.Log( tLog.eType.IAP, "restoreFailedEvent: " + error );
		m_bRequestFail = true;
	}
	
}
