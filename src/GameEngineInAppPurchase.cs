/*
 * Connects the configured in-app products to Google Play billing through the Prime31 plugin and
 * turns store callbacks into purchase bookkeeping. Start builds one product entry per
 * build-configuration product, subscribes the billing handlers and initialises billing; a
 * billing-supported callback then queries inventory, which fills in store prices and registers
 * owned products. Every completed purchase goes through registerPurchase: consumables are consumed
 * first and only counted once consumption succeeds, while non-consumables are counted immediately.
 * productPurchased is the single place that disables ads, increments the stored purchase count and
 * raises productPurchasedEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

[Prefab("")]
public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase> {
	
	[HideInInspector]
	public bool billingSupported;
	[HideInInspector]
	public List<GameEngineInAppPurchaseProduct> availableProducts;
	/// <summary>
	/// Holds the same identifiers as availableProducts, in the same order, so it can be passed
	/// straight to the inventory query.
	/// </summary>
	public List<string> availableProductsIdentifiers;
	/// <summary>
	/// Becomes true only when an inventory query returns at least one SKU, and is never reset;
	/// until then, resuming the app retries the query.
	/// </summary>
	private bool productsListReceivedSuccessfully;
	/// <summary>
	/// Identifier of the most recent purchase request, read by purchaseFailedEvent because the
	/// failure callback carries no product id; RestorePurchases clears it.
	/// </summary>
	private string lastTriedPurchaseProduct;
	
	/// <summary>
	/// Static, so subscribers need no reference to the singleton; raised only from
	/// productPurchased.
	/// </summary>
	public static event Action<string> productPurchasedEvent;
	public static event Action<string> productFailedEvent;

	void Start() {
		// Store data starts as null and is filled in only if an inventory query returns a SKU with
		// a matching identifier.
		availableProducts = new List<GameEngineInAppPurchaseProduct>();
		availableProductsIdentifiers = new List<string>();
		
		foreach(GameEngineInAppProductDefinition prod in GameEngine.buildConfiguration.inAppProducts) {
			GameEngineInAppPurchaseProduct product = new GameEngineInAppPurchaseProduct();
			product.productIdentifier = prod.identifier;
			product.title = null;
			product.price = null;
			product.formattedPrice = null;
			product.currencySymbol = null;
			product.isConsumable = prod.isConsumable;
			
			availableProducts.Add(product);
			availableProductsIdentifiers.Add(prod.identifier);
		}
		
		// Connect to billing service
		billingSupported = true;
		// billingSupported starts true and is set false only by billingNotSupportedEvent, so
		// purchases can be requested before billing answers.
		Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		Prime31.GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		Prime31.GoogleIAB.init(GameEngine.buildConfiguration.android_googleLicenseKey);
    }

	/// <summary>
	/// Re-queries inventory; owned products then flow through queryInventorySucceededEvent and
	/// registerPurchase.
	/// </summary>
	public void RestorePurchases() {
		lastTriedPurchaseProduct = null;
		if(availableProductsIdentifiers != null)
			Prime31.GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
	}

	/// <summary>
	/// Resolves a build-configuration index to its identifier; an index at or past the array
	/// length, or an empty identifier, logs a warning and returns false.
	/// </summary>
	public bool PurchaseProduct(int index) {
		if(GameEngine.buildConfiguration.inAppProducts == null || GameEngine.buildConfiguration.inAppProducts.Length <= index || String.IsNullOrEmpty(GameEngine.buildConfiguration.inAppProducts[index].identifier)) {
			Debug.LogWarning("GameEngineInAppPurchase: Can't purchase index " + index + ", not set");
			return false;
		}
		return PurchaseProduct(GameEngine.buildConfiguration.inAppProducts[index].identifier);
	}

	/// <summary>
	/// Returns true once the purchase request is sent, not when it completes; the outcome arrives
	/// later through purchaseSucceededEvent or purchaseFailedEvent.
	/// </summary>
	public bool PurchaseProduct(string productId) {
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(productId);
		if(product == null)
			return false;
		
		if(!billingSupported)
			return false;
		
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("InApp Purchase Request", new Dictionary<string, object>() {{"Product", product.productIdentifier}});
		
		lastTriedPurchaseProduct = product.productIdentifier;
		
		// Automatic signature checking is on unless the patch plist sets PurchaseDialog/Signature
		// to false.
		if(!GameEngineSingleton<GameEnginePatch>.Instance.plist.getBool("PurchaseDialog/Signature", true))
			Prime31.GoogleIAB.setAutoVerifySignatures(false);
		else
			Prime31.GoogleIAB.setAutoVerifySignatures(true);
		Prime31.GoogleIAB.purchaseProduct(product.productIdentifier);
		return true;
	}
	
	public void ConsumeProduct(string productId) {
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(productId);
		if(product == null)
			return;
		
		Prime31.GoogleIAB.consumeProduct(product.productIdentifier);
	}
	
	/// <summary>
	/// The key is PurchaseCount_ plus the id, plus an underscore and the appendix when one is
	/// given; for example id coins with appendix x reads PurchaseCount_coins_x, and a missing key
	/// reads 0.
	/// </summary>
	public int GetProductPurchaseCount(string productId, string appendix) {
		if(appendix!=null) {
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PurchaseCount_"+productId+"_"+appendix, 0);
		}
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PurchaseCount_"+productId, 0);
	}
	
	/// <summary>
	/// Adds 1 under the same key scheme as GetProductPurchaseCount and saves storage at once so the
	/// count survives a restart.
	/// </summary>
	public void IncProductPurchaseCount(string productId, string appendix) {
		if(appendix!=null) {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("PurchaseCount_"+productId+"_"+appendix, 1);
		}
		else {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("PurchaseCount_"+productId, 1);
		}
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
	
	/// <summary>
	/// Checks every configured definition with this identifier and sets the permanent ad-disable
	/// flag if any of them has disablesAds.
	/// </summary>
	private void productPurchased(string productId) {
		foreach(GameEngineInAppProductDefinition p in GameEngine.buildConfiguration.inAppProducts) {
			if(p.identifier == productId) {
				if(p.disablesAds)
					GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently = true;
			}
		}
		
		IncProductPurchaseCount(productId, null);
		
		if(productPurchasedEvent != null)
			productPurchasedEvent(productId);
	}
	
	private void productFailed(string productId) {
		if(productFailedEvent != null)
			productFailedEvent(productId);
	}
	
	/// <summary>
	/// Linear search that returns the first matching entry, or null when the identifier was never
	/// configured.
	/// </summary>
	public GameEngineInAppPurchaseProduct GetProductByIdentifier(string productId) {
		foreach(GameEngineInAppPurchaseProduct product in availableProducts) {
			if(product.productIdentifier == productId)
				return product;
		}
		return null;
	}
	
	/// <summary>
	/// True means the product is configured, not that the store has returned price data for it.
	/// </summary>
	public bool isProductAvailable(string productId) {
		foreach(GameEngineInAppPurchaseProduct product in availableProducts) {
			if(product.productIdentifier == productId)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Runs after GoogleIAB.init succeeds, starting the first inventory query.
	/// </summary>
	private void billingSupportedEvent() {
		Debug.Log("GameEngineInAppPurchase: Billing supported");
		
		// Request AppStore for SKU list
		if(availableProductsIdentifiers != null)
			Prime31.GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
	} 

	private void billingNotSupportedEvent(string error) {
		billingSupported = false;
		Debug.Log("billingNotSupportedEvent: " + error);
	} 
	
	/// <summary>
	/// Handles both the first load and later re-queries from RestorePurchases or
	/// OnApplicationPause.
	/// </summary>
	private void queryInventorySucceededEvent(List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus) {
		Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
		Prime31.Utils.logObject(purchases);
		Prime31.Utils.logObject(skus);
		
		if(skus.Count > 0)
			productsListReceivedSuccessfully = true;
		
		// Product SKU data
		foreach(Prime31.GoogleSkuInfo skuData in skus) {
			// SKUs the store returns for identifiers that are not configured are ignored.
			GameEngineInAppPurchaseProduct product = GetProductByIdentifier(skuData.productId);
			if(product == null)
				continue;
			product.productIdentifier = skuData.productId;
			product.title = skuData.title;
			product.price = skuData.price;
			product.formattedPrice = skuData.price;
			product.currencySymbol = skuData.priceCurrencyCode;
			product.currencyCode = skuData.priceCurrencyCode;
			// Converts micro-units to a decimal price, for example 1990000 micros gives 1.99.
			product.priceDecimal = (decimal)((double)skuData.priceAmountMicros / 1000000.0);
			
			Debug.Log("GameEngineInAppPurchase: got "+product.productIdentifier+" "+product.title+" "+product.formattedPrice);
		}
		
		// Products purchased not yet consumed
		foreach(Prime31.GooglePurchase prod in purchases) {
			// Each purchase reported here is registered, so a non-consumable is counted again on
			// every query that lists it.
			GameEngineInAppPurchaseProduct product = GetProductByIdentifier(prod.productId);
			if(product == null)
				continue;
			registerPurchase(prod.productId);
		}
	}
	
	private void queryInventoryFailedEvent(string error) {
		Debug.Log("queryInventoryFailedEvent: " + error);
	} 
	
	private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
		Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
	} 
	
	/// <summary>
	/// Consumables wait for consumePurchaseSucceededEvent before productPurchased runs;
	/// non-consumables are recorded immediately.
	/// </summary>
	private void registerPurchase(string productId) {
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(productId);
		if(product == null)
			return;
		if(product.isConsumable) {
			// Consume the product (register purchase)
			ConsumeProduct(product.productIdentifier);
		}
		else {
			// Setup product as purchased state if required
			productPurchased(productId);
			// Consume the product is not required here
		}
	}
	
	/// <summary>
	/// Analytics are logged only for configured products, but registerPurchase is still called, and
	/// it ignores unknown identifiers itself.
	/// </summary>
	private void purchaseSucceededEvent(Prime31.GooglePurchase purchase) {
		GameEngineInAppPurchaseProduct product = GetProductByIdentifier(purchase.productId);
		if(product != null) {
			decimal price = decimal.Parse("0.0");
			// Used when no inventory query has supplied a currency code for this product.
			string currency = "EUR";
			price = product.priceDecimal;
			if(product.currencyCode != null)
				currency = product.currencyCode;
			GameEngineSingleton<GameEngineAnalytics>.Instance.TrackTransaction(purchase.productId, price, currency, purchase.originalJson, purchase.signature);
			GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseSuccess(purchase.productId);
		}
		registerPurchase(purchase.productId);
	} 

	private void purchaseFailedEvent(string error, int response) {
		Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
		GameEngineSingleton<GameEngineAnalytics>.Instance.PurchaseFailed(lastTriedPurchaseProduct, error, response);
		// With response code 7 the last tried product is registered as purchased rather than
		// reported as failed; any other code raises productFailedEvent with the last tried
		// identifier, which is null after RestorePurchases.
		if(response == 7 && lastTriedPurchaseProduct != null && lastTriedPurchaseProduct != null) {
			GameEngineInAppPurchaseProduct product = GetProductByIdentifier(lastTriedPurchaseProduct);
			if(product == null)
				return;
			registerPurchase(product.productIdentifier);
		}
		else {
			productFailed(lastTriedPurchaseProduct);
		}
	} 
	
	/// <summary>
	/// Completes the consumable path started in registerPurchase by counting the purchase and
	/// raising the event.
	/// </summary>
	private void consumePurchaseSucceededEvent(Prime31.GooglePurchase purchase) {
		productPurchased(purchase.productId);
	} 

	private void consumePurchaseFailedEvent(string error) {
		Debug.Log("consumePurchaseFailedEvent: " + error);
	} 
	
	/// <summary>
	/// Only resume is handled, and the inventory is re-queried only while no SKU list has been
	/// received.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if(paused)
			return;
		
		// If product list was not received and we came to game
		if(!productsListReceivedSuccessfully) {
			if(availableProductsIdentifiers != null)
				Prime31.GoogleIAB.queryInventory(availableProductsIdentifiers.ToArray());
		}
	}

	/// <summary>
	/// All three conditions must pass: the remote config flag Pricing/InAppsDisabled is not set,
	/// the build supports in-app purchases, and at least one product is configured.
	/// </summary>
	public bool ShouldShowInApps() {
		if(GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/InAppsDisabled", false))
			return false;

		if(!GameEngine.buildConfiguration.inAppSupported)
			return false;

		if(GameEngine.buildConfiguration.inAppProducts == null || GameEngine.buildConfiguration.inAppProducts.Length == 0)
			return false;

		return true;
	}

}
