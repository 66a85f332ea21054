// Stand-in for the OpenIAB billing plug-in (OnePF): a store that takes no payment. init reports billing
// supported, queryInventory finds nothing owned and no SKU details (no price is known), every purchase
// fails, consumeProduct succeeds and restoreTransactions restores nothing. Answers come on a later frame
// through OpenIABEventManager. Only a test may put SKUs in TestOwnedSkus / TestPurchasableSkus.
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode
	{
		VERIFY_ONLY_KNOWN
	}

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public string[] prefferedStoreNames;
		public Dictionary<string, string> storeKeys;
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
		public const string STORE_AMAZON = "com.amazon.apps";
	}

	public static class OpenIAB_iOS
	{
		public const string STORE = "appstore";
	}

	public class Purchase
	{
		readonly string m_sku;

		internal Purchase(string sku)
		{
			m_sku = sku;
		}

		public string Sku
		{
			get { return m_sku; }
		}

		public override string ToString()
		{
			return "Purchase " + m_sku;
		}
	}

	public class SkuDetails
	{
		public string Sku { get; internal set; }
		public string Price { get; internal set; }
		public string CurrencyCode { get; internal set; }
	}

	public class Inventory
	{
		readonly List<Purchase> m_purchases = new List<Purchase>();
		readonly List<SkuDetails> m_details = new List<SkuDetails>();

		internal Inventory(IEnumerable<string> ownedSkus)
		{
			foreach (string sku in ownedSkus)
			{
				m_purchases.Add(new Purchase(sku));
			}
		}

		public List<string> GetAllOwnedSkus()
		{
			List<string> skus = new List<string>();
			foreach (Purchase p in m_purchases)
			{
				skus.Add(p.Sku);
			}
			return skus;
		}

		public List<Purchase> GetAllPurchases()
		{
			return new List<Purchase>(m_purchases);
		}

		public List<SkuDetails> GetAllAvailableSkus()
		{
			return new List<SkuDetails>(m_details);
		}

		public override string ToString()
		{
			return "Inventory: " + m_purchases.Count + " owned, " + m_details.Count + " details";
		}
	}

	public static class OpenIAB
	{
		/// <summary>The error code purchaseFailedEvent carries for every unpaid purchase.</summary>
		public const int PurchaseFailedCode = 6;

		// Test hooks (never set by the game): SKUs reported as owned by queryInventory and restored by
		// restoreTransactions, and SKUs whose purchaseProduct succeeds.
		public static readonly List<string> TestOwnedSkus = new List<string>();
		public static readonly List<string> TestPurchasableSkus = new List<string>();

		// The stand-in's record: the game's SKU ids passed to mapSku (in order), and the SKU ids of
		// every purchaseProduct call (in order).
		public static readonly List<string> MappedSkus = new List<string>();
		public static readonly List<string> PurchasesAsked = new List<string>();

		internal static void ResetStandIn()
		{
			TestOwnedSkus.Clear();
			TestPurchasableSkus.Clear();
			MappedSkus.Clear();
			PurchasesAsked.Clear();
		}

		public static void init(Options options)
		{
			Engine.Later(OpenIABEventManager.RaiseBillingSupported);
		}

		public static void mapSku(string sku, string storeName, string storeSku)
		{
			MappedSkus.Add(sku);
		}

		public static void queryInventory(string[] skus)
		{
			Inventory inventory = new Inventory(TestOwnedSkus);
			Engine.Later(() => OpenIABEventManager.RaiseQueryInventorySucceeded(inventory));
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			PurchasesAsked.Add(sku);
			if (TestPurchasableSkus.Contains(sku))
			{
				Purchase purchase = new Purchase(sku);
				Engine.Later(() => OpenIABEventManager.RaisePurchaseSucceeded(purchase));
			}
			else
			{
				Engine.Later(() => OpenIABEventManager.RaisePurchaseFailed(PurchaseFailedCode, "Purchase of " + sku + " not completed: no payment is taken"));
			}
		}

		public static void consumeProduct(Purchase purchase)
		{
			Engine.Later(() => OpenIABEventManager.RaiseConsumeSucceeded(purchase));
		}

		public static void restoreTransactions()
		{
			string[] owned = TestOwnedSkus.ToArray();
			Engine.Later(() =>
			{
				foreach (string sku in owned)
				{
					OpenIABEventManager.RaiseTransactionRestored(sku);
				}
				OpenIABEventManager.RaiseRestoreSucceeded();
			});
		}
	}
}
