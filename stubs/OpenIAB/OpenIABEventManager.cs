// Stand-in for OpenIAB's event manager: the static events the billing stand-in (OnePF.OpenIAB) raises
// on a later frame.
using System;
using OnePF;

/// <summary>
/// Each Raise method copies its event's delegate to a local and calls it only when set;
/// ResetStandIn detaches all eleven events.
/// </summary>
public static class OpenIABEventManager
{
	// Events the stand-in never raises are still cleared by ResetStandIn (hence CS0414).
#pragma warning disable CS0414
	public static event Action billingSupportedEvent;
	/// <summary>
	/// This stub never raises billing-not-supported or the query, consume and restore failures,
	/// unlike OpenIAB, where a store can report them.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<Inventory> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<Purchase> purchaseSucceededEvent;
	public static event Action<int, string> purchaseFailedEvent;
	public static event Action<Purchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action<string> transactionRestoredEvent;
	public static event Action restoreSucceededEvent;
	public static event Action<string> restoreFailedEvent;
#pragma warning restore CS0414

	internal static void ResetStandIn()
	{
		billingSupportedEvent = null;
		billingNotSupportedEvent = null;
		queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null;
		purchaseSucceededEvent = null;
		purchaseFailedEvent = null;
		consumePurchaseSucceededEvent = null;
		consumePurchaseFailedEvent = null;
		transactionRestoredEvent = null;
		restoreSucceededEvent = null;
		restoreFailedEvent = null;
	}

	internal static void RaiseBillingSupported()
	{
		Action handler = billingSupportedEvent;
		if (handler != null)
		{
			handler();
		}
	}

	internal static void RaiseQueryInventorySucceeded(Inventory inventory)
	{
		Action<Inventory> handler = queryInventorySucceededEvent;
		if (handler != null)
		{
			handler(inventory);
		}
	}

	internal static void RaisePurchaseSucceeded(Purchase purchase)
	{
		Action<Purchase> handler = purchaseSucceededEvent;
		if (handler != null)
		{
			handler(purchase);
		}
	}

	internal static void RaisePurchaseFailed(int errorCode, string message)
	{
		Action<int, string> handler = purchaseFailedEvent;
		if (handler != null)
		{
			handler(errorCode, message);
		}
	}

	internal static void RaiseConsumeSucceeded(Purchase purchase)
	{
		Action<Purchase> handler = consumePurchaseSucceededEvent;
		if (handler != null)
		{
			handler(purchase);
		}
	}

	internal static void RaiseTransactionRestored(string sku)
	{
		Action<string> handler = transactionRestoredEvent;
		if (handler != null)
		{
			handler(sku);
		}
	}

	internal static void RaiseRestoreSucceeded()
	{
		Action handler = restoreSucceededEvent;
		if (handler != null)
		{
			handler();
		}
	}
}
