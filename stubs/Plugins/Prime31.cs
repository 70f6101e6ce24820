// Plain stand-in for the Prime31 Android plug-ins the scripts call: the rating prompt
// (EtceteraAndroid), in-app billing (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo)
// and Utils.logObject. Billing answers unpaid: only a test's own calls add sku details or let the
// next purchase succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		// The counts the last askForReview call was given.
		public static int launchesUntilPrompt;
		public static int hoursUntilFirstPrompt;
		public static int hoursBetweenPrompts;

		public static void resetAskForReview()
		{
			launchesUntilPrompt = hoursUntilFirstPrompt = hoursBetweenPrompts = 0;
			Debug.Log("EtceteraAndroid: rating prompt counts reset");
		}

		public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
		{
			Debug.Log("EtceteraAndroid: rating prompt '" + title + "': " + message);
		}

		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
		{
			EtceteraAndroid.launchesUntilPrompt = launchesUntilPrompt;
			EtceteraAndroid.hoursUntilFirstPrompt = hoursUntilFirstPrompt;
			EtceteraAndroid.hoursBetweenPrompts = hoursBetweenPrompts;
			Debug.Log("EtceteraAndroid: rating prompt '" + title + "' after " + launchesUntilPrompt + " launches, " + hoursUntilFirstPrompt + " h, every " + hoursBetweenPrompts + " h");
		}
	}

	public class GooglePurchase
	{
		public string productId;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string title;
		public string price;
		public string priceCurrencyCode;
		public long priceAmountMicros;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void RaiseBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
		internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
		internal static void RaisePurchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
		internal static void RaiseConsumePurchaseFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }

		// Each test is a fresh app run: handlers of an earlier run's objects go.
		internal static void ClearEventsForTest()
		{
			billingSupportedEvent = null;
			billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null;
			queryInventoryFailedEvent = null;
			purchaseCompleteAwaitingVerificationEvent = null;
			purchaseSucceededEvent = null;
			purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null;
			consumePurchaseFailedEvent = null;
		}
	}

	public static class GoogleIAB
	{
		// Billing response code for a purchase that was not paid (the user cancelled).
		public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;

		public static bool autoVerifySignatures = true;

		private static readonly List<GoogleSkuInfo> skuDetails = new List<GoogleSkuInfo>();
		private static readonly List<GooglePurchase> ownedPurchases = new List<GooglePurchase>();
		private static bool nextPurchaseSucceeds;

		public static void init(string publicKey)
		{
			Debug.Log("GoogleIAB: init");
			// Always reports billing supported, at once and inside init; the real plug-in answers
			// later, after connecting to the store service.
			GoogleIABManager.RaiseBillingSupported();
		}

		public static void queryInventory(string[] skus)
		{
			List<GooglePurchase> purchases = ownedPurchases.FindAll(p => Array.IndexOf(skus, p.productId) >= 0);
			List<GoogleSkuInfo> details = skuDetails.FindAll(s => Array.IndexOf(skus, s.productId) >= 0);
			Debug.Log("GoogleIAB: queryInventory " + string.Join(", ", skus) + ": " + purchases.Count + " purchases, " + details.Count + " skus");
			GoogleIABManager.RaiseQueryInventorySucceeded(purchases, details);
		}

		public static void setAutoVerifySignatures(bool shouldVerify)
		{
			// The flag is stored but never read in this stub; the real plug-in checks purchase
			// signatures when it is set.
			autoVerifySignatures = shouldVerify;
		}

		public static void purchaseProduct(string sku)
		{
			if (!nextPurchaseSucceeds)
			{
				Debug.Log("GoogleIAB: purchase of " + sku + " not paid");
				GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " was not paid", BILLING_RESPONSE_RESULT_USER_CANCELED);
				return;
			}
			nextPurchaseSucceeds = false;
			GooglePurchase purchase = new GooglePurchase();
			purchase.productId = sku;
			purchase.originalJson = "{\"productId\":\"" + sku + "\",\"purchaseState\":0}";
			purchase.signature = string.Empty;
			ownedPurchases.Add(purchase);
			Debug.Log("GoogleIAB: purchased " + sku);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			GooglePurchase purchase = ownedPurchases.Find(p => p.productId == sku);
			if (purchase == null)
			{
				GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
				return;
			}
			ownedPurchases.Remove(purchase);
			Debug.Log("GoogleIAB: consumed " + sku);
			GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
		}

		// Test-facing: the store lists this sku from now on.
		public static void AddSkuDetailsForTest(GoogleSkuInfo sku)
		{
			skuDetails.Add(sku);
		}

		// Test-facing: the next purchaseProduct call is paid.
		public static void LetNextPurchaseSucceedForTest()
		{
			nextPurchaseSucceeds = true;
		}

		// Test-facing: forget the sku details, the owned purchases and a pending paid purchase, and the
		// billing events' handlers.
		public static void ResetForTest()
		{
			GoogleIABManager.ClearEventsForTest();
			skuDetails.Clear();
			ownedPurchases.Clear();
			nextPurchaseSucceeds = false;
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(Describe(obj));
		}

		private static string Describe(object obj)
		{
			if (obj == null)
				return "null";
			if (obj is string || obj.GetType().IsPrimitive)
				return obj.ToString();
			StringBuilder text = new StringBuilder();
			if (obj is IEnumerable)
			{
				text.Append("[");
				foreach (object item in (IEnumerable)obj)
					text.Append(text.Length > 1 ? ", " : "").Append(Describe(item));
				return text.Append("]").ToString();
			}
			text.Append("{");
			foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				text.Append(text.Length > 1 ? ", " : "").Append(field.Name).Append(": ").Append(field.GetValue(obj));
			return text.Append("}").ToString();
		}
	}
}
