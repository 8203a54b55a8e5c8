/*
 * Tracks the game's in-app products for Google billing and routes the billing plugin's static
 * events into local state and analytics. ItemList entries come from the inspector and get their
 * descriptions and prices when item data arrives. After that, ItemDataReady gates purchases and
 * every registered price handler is refreshed. A purchase stores a random developer payload, and
 * the completion event is accepted only when the receipt carries that same payload. Handlers are
 * attached in OnEnable and detached in OnDisable, so events are seen only while the component is
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAB_Manager : MonoBehaviour
{
	public enum BillingCodes
	{
		OK,
		CANCELED,
		NOT_SUPPORTED,
		UNAVAILABLE,
		DEVELOPER_ERROR,
		ERROR,
		ALREADY_OWNED,
		NOT_OWNED
	};

	/// <summary>
	/// Parsed from the billing callbacks' response strings by member name, so each name must match
	/// the plugin's text exactly.
	/// </summary>
	public enum BillingResponses
	{
		BILLING_RESPONSE_RESULT_OK,									// Success
		BILLING_RESPONSE_RESULT_USER_CANCELED,						// User pressed back or canceled a dialog
		BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE,				// This billing API version is not supported for the type requested
		BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE,					// Requested product is not available for purchase
		BILLING_RESPONSE_RESULT_DEVELOPER_ERROR,					// Invalid arguments provided to the API
		BILLING_RESPONSE_RESULT_ERROR,								// Fatal error during the API action
		BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED,					// Failure to purchase since item is already owned
		BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED						// Failure to consume since item is not owned
	};

	/// <summary>
	/// Set by the first Awake only; later copies leave it pointing at the first instance.
	/// </summary>
	public static IAB_Manager Instance;
	
	public string PublicKey;
	
	bool IsCachedDataReady;
	bool ItemDataReady;
	bool BillingSupported;
	bool SubscriptionsSupported;

	/// <summary>
	/// Payload of the one purchase in flight; a second purchase before the first resolves
	/// overwrites it, so the first receipt then fails the match in OnPurchaseCompleted.
	/// </summary>
	string ActiveDeveloperPayload;

	public List<IABInventory> ItemList = new List<IABInventory>();

	public LogType MinLogLevel = LogType.Log;

	/// <summary>
	/// Label components refreshed by UpdateIABPrices; only handlers placed in this list are
	/// updated.
	/// </summary>
	public List<IAB_PriceHandler> PriceHandlers = new List<IAB_PriceHandler>();

	/// <summary>
	/// Drops messages whose LogType value is above MinLogLevel. Unity orders LogType as Error,
	/// Assert, Warning, Log, Exception, so the default Log level passes errors, asserts, warnings
	/// and plain logs.
	/// </summary>
	void DebugLog(string Message, LogType MessageLogType = LogType.Log)
	{
		if (MessageLogType > MinLogLevel)
		{
			return;
		}

		switch (MessageLogType)
		{
		case LogType.Log:
			Debug.Log(Message, gameObject);
			break;
			
		case LogType.Warning:
			Debug.LogWarning(Message, gameObject);
			break;
			
		case LogType.Error:
		case LogType.Exception:
		case LogType.Assert:
			Debug.LogError(Message, gameObject);
			break;
		}
	}
	
	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	void Start()
	{
		string[] NewItemList = new string[ItemList.Count];

		for (int i = 0; i < ItemList.Count; i++)
		{
			NewItemList[i] = ItemList[i].ProductID;
		}

		GoogleIAB.Instance();
	}
	
	/// <summary>
	/// True once item data has loaded, or after a load failure while cached data is flagged ready.
	/// </summary>
	public bool IsBillingReady()
	{
		return ItemDataReady;
	}
	
	/// <summary>
	/// Exact, case-sensitive lookup that returns the first entry with that ID, or null when none
	/// matches.
	/// </summary>
	public IABInventory GetItem(string ProductID)
	{
		for (int i = 0; i < ItemList.Count; i++)
		{
			if (ItemList[i].IsProductID(ProductID))
			{
				return ItemList[i];
			}
		}
		
		return null;
	}

	public void UpdateIABPrices()
	{
		foreach (IAB_PriceHandler Handler in PriceHandlers)
		{
			Handler.UpdateIABPrices();
		}
	}

	#region GoogleIAB Implementation
	/// <summary>
	/// The agent events are static, so each += here must be paired with the -= in OnDisable, or the
	/// delegate would keep this component referenced and called after it is disabled.
	/// </summary>
	void OnEnable()
	{
		GoogleIABAgent.OnBillingSupported += OnBillingSupported;
		GoogleIABAgent.OnSubscriptionSupported += OnSubscriptionSupported;

		GoogleIABAgent.OnItemDataReady += OnItemDataReady;
		GoogleIABAgent.OnItemDataFailed += OnItemDataFailed;

		GoogleIABAgent.OnOwnedItemReported += OnOwnedItemReported;
		
		GoogleIABAgent.OnPurchaseCompleted += OnPurchaseCompleted;
		GoogleIABAgent.OnPurchaseFailed += OnPurchaseFailed;
		GoogleIABAgent.OnPurchaseCancelled += OnPurchaseCancelled;
		
		GoogleIABAgent.OnItemConsumed += OnItemConsumed;
		GoogleIABAgent.OnItemFailedToConsume += OnItemFailedToConsume;

		GoogleIABAgent.OnReceiptPosted += OnReceiptPosted;
		GoogleIABAgent.OnFailedToPostReceipt += OnFailedToPostReceipt;
	}
	
	void OnDisable()
	{
		GoogleIABAgent.OnBillingSupported -= OnBillingSupported;
		GoogleIABAgent.OnSubscriptionSupported -= OnSubscriptionSupported;

		GoogleIABAgent.OnItemDataReady -= OnItemDataReady;
		GoogleIABAgent.OnItemDataFailed -= OnItemDataFailed;
		
		GoogleIABAgent.OnOwnedItemReported -= OnOwnedItemReported;
		
		GoogleIABAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
		GoogleIABAgent.OnPurchaseFailed -= OnPurchaseFailed;
		GoogleIABAgent.OnPurchaseCancelled -= OnPurchaseCancelled;

		GoogleIABAgent.OnItemConsumed -= OnItemConsumed;
		GoogleIABAgent.OnItemFailedToConsume -= OnItemFailedToConsume;
		
		GoogleIABAgent.OnReceiptPosted -= OnReceiptPosted;
		GoogleIABAgent.OnFailedToPostReceipt -= OnFailedToPostReceipt;
	}

	/// <summary>
	/// Starts a purchase without checking ItemDataReady; the overload below refuses when item data
	/// has not loaded.
	/// </summary>
	public void PurchaseItem(string ProductID)
	{
		ActiveDeveloperPayload = GenerateUniqueID();
		GoogleIAB.Instance().Purchase(ProductID, GoogleIAB.PurchaseType.Purchase, ActiveDeveloperPayload);
	}

	/// <summary>
	/// Returns false with a user-facing message when item data has not loaded; otherwise it starts
	/// the purchase and returns true with an empty message.
	/// </summary>
	public bool PurchaseItem(string ProductID, out string ErrorMessage)
	{
		if (ItemDataReady)
		{
			ActiveDeveloperPayload = GenerateUniqueID();
			GoogleIAB.Instance().Purchase(ProductID, GoogleIAB.PurchaseType.Purchase, ActiveDeveloperPayload);
		}
		else
		{
			ErrorMessage = "You need an active internet connection to purchase items!";
			return false;
		}

		ErrorMessage = string.Empty;
		return true;
	}

	/// <summary>
	/// Joins a signed 32-bit random value with the current tick count as decimal text; e.g. random
	/// 42 and ticks 1000 give "421000", and a negative value adds a leading minus sign.
	/// </summary>
	public string GenerateUniqueID()
	{
		byte[] RandomBytes = new byte[4];
		using (System.Security.Cryptography.RNGCryptoServiceProvider Rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
		{
			Rng.GetBytes(RandomBytes);
		}
		return System.BitConverter.ToInt32(RandomBytes, 0).ToString() + System.DateTime.Now.Ticks.ToString();
	}

	/// <summary>
	/// Lowercases the argument before the exact comparison, so only entries whose stored ID is
	/// already lowercase can match; e.g. "Coins" finds a stored "coins" but never a stored "Coins".
	/// </summary>
	public IABInventory GetItemByProductID(string ProductID)
	{
		foreach (IABInventory Item in ItemList)
		{
			if (Item.IsProductID(ProductID.ToLowerInvariant()))
			{
				return Item;
			}
		}

		return null;
	}
	
	void OnBillingSupported(bool IsSupported, string ResponseCodeString)
	{
		BillingSupported = IsSupported;
		
		// Enum.Parse throws when the string is not a BillingResponses member name, so an
		// unexpected code aborts the handler after the support flag is already stored.
		BillingResponses BillingResponseCode = (BillingResponses)System.Enum.Parse(typeof(BillingResponses), ResponseCodeString);
		
		switch (BillingResponseCode)
		{
		case BillingResponses.BILLING_RESPONSE_RESULT_OK:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_USER_CANCELED:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_DEVELOPER_ERROR:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ERROR:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED:
			break;
			
		default:
			break;
		}
	}
	
	void OnSubscriptionSupported(bool IsSupported, string ResponseCodeString)
	{
		SubscriptionsSupported = IsSupported;
		
		// Same name-based parse as in OnBillingSupported; the subscription flag is stored before
		// it can throw.
		BillingResponses BillingResponseCode = (BillingResponses)System.Enum.Parse(typeof(BillingResponses), ResponseCodeString);
		
		switch (BillingResponseCode)
		{
		case BillingResponses.BILLING_RESPONSE_RESULT_OK:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_USER_CANCELED:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_DEVELOPER_ERROR:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ERROR:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED:
			break;
			
		case BillingResponses.BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED:
			break;

		default:
			break;
		}
	}
	
	/// <summary>
	/// Copies description and price from the plugin into each ItemList entry, then marks billing
	/// ready and refreshes the price labels. With an empty ItemList, nothing is marked ready.
	/// </summary>
	void OnItemDataReady()
	{
		DebugLog("Item data ready!");
		
		if (ItemList.Count > 0)
		{
			for (int i = 0; i < ItemList.Count; i++)
			{
				DebugLog("Item " + i);
				
				if (GoogleIAB.Instance() != null)
				{
					DebugLog("Getting SKU info for " + ItemList[i].ProductID);
					GoogleIABItem Item = GoogleIAB.Instance().GetItemInfo(ItemList[i].ProductID);
					
					DebugLog("Product ID: " + ItemList[i].ProductID);
					
					// When the plugin has no info for an ID, that entry keeps whatever text it
					// already held and the loop moves on.
					if (Item != null)
					{
						ItemList[i].ProductDescription = Item.description;
						ItemList[i].FormattedPrices = Item.formattedPrice;
					}
					else
					{
						DebugLog("IABItem is null!");
					}
				}
				else
				{
					DebugLog("Google IAB is null!", LogType.Error);
				}
			}
			
			DebugLog("Item data done!");
			
			// Set even when some entries received no info, as long as the list was not empty.
			ItemDataReady = true;
			
			UpdateIABPrices();
		}
		else
		{
			DebugLog("ItemDetailsList is empty!");
		}
	}
	
	/// <summary>
	/// A failed refresh still unblocks purchases and labels when cached item data is flagged ready;
	/// otherwise ItemDataReady is left as it was.
	/// </summary>
	void OnItemDataFailed(string Error)
	{
		DebugLog("ItemDataFailed! " + Error);

		if (IsCachedDataReady)
		{
			ItemDataReady = true;

			UpdateIABPrices();
		}
	}
	
	void OnOwnedItemReported(string ProductID)
	{
		DebugLog("Owned item reported: " + ProductID);
	}
	
	/// <summary>
	/// Accepts the receipt only when its payload equals the stored one, then logs a completed
	/// purchase for a known SKU or an error for an unknown one.
	/// </summary>
	void OnPurchaseCompleted(GoogleIABReceipt Receipt)
	{
		if (Receipt.developerPayload == ActiveDeveloperPayload)
		{
			DebugLog("Product ID: " + Receipt.sku);
			DebugLog("PurchaseTime: " + Receipt.purchaseTime);
			DebugLog("Order ID: " + Receipt.orderId);
			DebugLog("Purchase State: " + Receipt.purchaseState);
			DebugLog("Package Name: " + Receipt.packageName);
			DebugLog("JSON Data: " + Receipt.packageName);
			DebugLog("Developer Payload: " + Receipt.developerPayload);

			IABInventory Item = GetItemByProductID(Receipt.sku);
			if (Item != null)
			{
				GoogleAnalytics.Instance.LogEvent("IAB", "Completed Purchases", Item.ProductID, 0);
			}
			else
			{
				GoogleAnalytics.Instance.LogEvent("IAB", "Purchase Errors", "Invalid item purchase attempt (" + Receipt.sku + ")", 0);
			}
		}
		else
		{
			GoogleAnalytics.Instance.LogEvent("IAB", "Purchase Errors", "Payload did not match original sent with purchase " + Receipt.sku, 0);
		}

		// Cleared on every outcome, matched or not, so a later duplicate receipt cannot match
		// again.
		ActiveDeveloperPayload = string.Empty;
	}
	
	/// <summary>
	/// Clearing the payload ends the purchase in flight, so a receipt arriving later for it is
	/// logged as a payload mismatch.
	/// </summary>
	void OnPurchaseFailed(string ProductID, string Error)
	{
		ActiveDeveloperPayload = string.Empty;

		GoogleAnalytics.Instance.LogEvent("IAB", "Purchase Errors", "(" + ProductID + ") " + Error, 0);
	}
	
	void OnPurchaseCancelled(string ProductID)
	{
		ActiveDeveloperPayload = string.Empty;

		GoogleAnalytics.Instance.LogEvent("IAB", "Cancelled Purchases", ProductID, 0);
	}
	
	void OnItemAlreadyOwned(string ProductID)
	{
		ActiveDeveloperPayload = string.Empty;

		GoogleAnalytics.Instance.LogEvent("IAB", "Purchase Errors", "(" + ProductID + ") Item already owned", 0);
	}
	
	void OnPurchaseCancelledByGoogle(string ProductID)
	{
		ActiveDeveloperPayload = string.Empty;

		GoogleAnalytics.Instance.LogEvent("IAB", "Purchase Errors", "(" + ProductID + ") Refused by Google", 0);
	}
	
	void OnItemConsumed(string ProductID)
	{
		DebugLog("OnItemConsumed (" + ProductID + ")");
	}
	
	void OnItemFailedToConsume(string ProductID)
	{
		GoogleAnalytics.Instance.LogEvent("IAB", "Purchase Errors", "(" + ProductID + ") Failed to consume item", 0);
	}
	
	void OnReceiptPosted(string ResponseCode)
	{
		DebugLog("Receipt posted! Server said: " + ResponseCode);
	}
	
	/// <summary>
	/// Also clears the stored payload, so a failed receipt post ends the purchase in flight.
	/// </summary>
	void OnFailedToPostReceipt(string Error)
	{
		ActiveDeveloperPayload = string.Empty;

		GoogleAnalytics.Instance.LogEvent("IAB", "Purchase Errors", ("Failed to send validation receipt to server - " + Error), 0);
	}
	#endregion
}
