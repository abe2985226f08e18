// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB): it answers unpaid. Only a test's
// own call to SetPaidForTest switches it to paid. Answers come on the next frame, as the store's do.
using System;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void PurchaseSucceeded(string sku) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(new GooglePurchase { productId = sku }); }
	internal static void PurchaseFailed(string error) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, 1); }
	internal static void ConsumeSucceeded(string sku) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(new GooglePurchase { productId = sku }); }
}

public static class GoogleIAB
{
	static bool paid;

	/// <summary>For tests only: whether a purchase is paid.</summary>
	public static void SetPaidForTest(bool value) { paid = value; }

	public static void init(string publicKey) { Engine.Post(GoogleIABManager.BillingSupported); }

	public static void purchaseProduct(string sku)
	{
		Debug.Log("purchaseProduct " + sku);
		bool answer = paid;
		Engine.Post(() => { if (answer) GoogleIABManager.PurchaseSucceeded(sku); else GoogleIABManager.PurchaseFailed("unpaid"); });
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("consumeProduct " + sku);
		Engine.Post(() => GoogleIABManager.ConsumeSucceeded(sku));
	}
}
