// Stands in for the Google Play billing plugin (GoogleIAB, its item, receipt and callbacks): billing is unavailable, so item data and every purchase fail.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIAB
{
	public enum PurchaseType { Purchase }

	static GoogleIAB mInstance;
	// What the store reported; never filled here.
	static Dictionary<string, GoogleIABItem> Items = new Dictionary<string, GoogleIABItem>();

	static GoogleIAB()
	{
		Engine.Resetting += () => { mInstance = null; Items.Clear(); };
	}

	public static GoogleIAB Instance()
	{
		if (mInstance == null)
		{
			mInstance = new GoogleIAB();
			GoogleIABAgent.ReportUnavailable();
		}
		return mInstance;
	}

	public void Purchase(string sku, PurchaseType type, string developerPayload)
	{
		GoogleIABAgent.ReportPurchaseFailed(sku, "Billing is unavailable on this device.");
	}

	public GoogleIABItem GetItemInfo(string sku)
	{
		GoogleIABItem item;
		return Items.TryGetValue(sku, out item) ? item : null;
	}
}

public class GoogleIABItem
{
	public string sku;
	public string title;
	public string description;
	public string formattedPrice;
}

public class GoogleIABReceipt
{
	public string sku;
	public string orderId;
	public string packageName;
	public long purchaseTime;
	public int purchaseState;
	public string developerPayload;
}

public static class GoogleIABAgent
{
	public static event Action<bool, string> OnBillingSupported;
	public static event Action<bool, string> OnSubscriptionSupported;
	public static event Action OnItemDataReady;
	public static event Action<string> OnItemDataFailed;
	public static event Action<string> OnOwnedItemReported;
	public static event Action<GoogleIABReceipt> OnPurchaseCompleted;
	public static event Action<string, string> OnPurchaseFailed;
	public static event Action<string> OnPurchaseCancelled;
	public static event Action<string> OnItemConsumed;
	public static event Action<string> OnItemFailedToConsume;
	public static event Action<string> OnReceiptPosted;
	public static event Action<string> OnFailedToPostReceipt;

	static GoogleIABAgent()
	{
		Engine.Resetting += () =>
		{
			OnBillingSupported = OnSubscriptionSupported = null;
			OnItemDataReady = null;
			OnItemDataFailed = OnOwnedItemReported = OnPurchaseCancelled = OnItemConsumed = OnItemFailedToConsume = OnReceiptPosted = OnFailedToPostReceipt = null;
			OnPurchaseCompleted = null;
			OnPurchaseFailed = null;
		};
	}

	internal static void ReportUnavailable()
	{
		if (OnBillingSupported != null) OnBillingSupported(false, "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE");
		if (OnItemDataFailed != null) OnItemDataFailed("Billing is unavailable on this device.");
	}

	internal static void ReportPurchaseFailed(string sku, string reason)
	{
		if (OnPurchaseFailed != null) OnPurchaseFailed(sku, reason);
	}
}
