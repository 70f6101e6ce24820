/*
 * Starts the engine with chosen in-app products and checks billing through GoogleIAB and the ads
 * singleton, recording the purchase, failure and ad-status events. The constructor saves the build
 * configuration's product list and inAppSupported flag and subscribes to the static events.
 * Dispose unsubscribes and restores both values, so no test leaks them into the next. StartGame
 * sets the products before the engine initialises, and counting queryInventory entries in the log
 * shows how often the inventory was asked.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Prime31;
using UnityEngine;
using Xunit;

public class PurchaseTests : TestWorld
{
	readonly GameEngineBuildConfiguration configuration;
	readonly GameEngineInAppProductDefinition[] originalProducts;
	readonly bool originalInAppSupported;
	/// <summary>
	/// Filled by the static events in the order they are raised and compared as sequences.
	/// </summary>
	readonly List<string> purchased = new List<string>();
	readonly List<string> failed = new List<string>();
	int adStatusChanges;

	public PurchaseTests()
	{
		configuration = GameEngine.buildConfiguration;
		originalProducts = configuration.inAppProducts;
		originalInAppSupported = configuration.inAppSupported;
		// Method-group delegates on the same target and method compare equal, so the matching -=
		// in Dispose removes each one.
		GameEngineInAppPurchase.productPurchasedEvent += purchased.Add;
		GameEngineInAppPurchase.productFailedEvent += failed.Add;
		GameEngineAds.OnAdStatusChanged += AdStatusChanged;
	}

	public override void Dispose()
	{
		GameEngineInAppPurchase.productPurchasedEvent -= purchased.Add;
		GameEngineInAppPurchase.productFailedEvent -= failed.Add;
		GameEngineAds.OnAdStatusChanged -= AdStatusChanged;
		configuration.inAppProducts = originalProducts;
		configuration.inAppSupported = originalInAppSupported;
		base.Dispose();
	}

	void AdStatusChanged() { adStatusChanges++; }

	static GameEngineInAppProductDefinition Product(string id, bool consumable = false, bool disablesAds = false)
	{
		return new GameEngineInAppProductDefinition { identifier = id, isConsumable = consumable, disablesAds = disablesAds };
	}

	/// <summary>Starts the game with these products in the build configuration, up to billing's Start.</summary>
	GameEngineInAppPurchase StartGame(params GameEngineInAppProductDefinition[] products)
	{
		// Set before Initialize, because billing starts with this product list and queries it.
		configuration.inAppProducts = products;
		GameEngineSingleton<GameEngine>.Initialize();
		Frames(1);
		return GameEngineSingleton<GameEngineInAppPurchase>.Instance;
	}

	static GameEngineAds Ads { get { return GameEngineSingleton<GameEngineAds>.Instance; } }

	static void BuyPaid(GameEngineInAppPurchase purchases, string id)
	{
		// Prepares the next purchase to succeed, and PurchaseProduct must accept the id.
		GoogleIAB.LetNextPurchaseSucceedForTest();
		Assert.True(purchases.PurchaseProduct(id));
	}

	static int Count(string text, string part) { return text.Split(part).Length - 1; }

	/// <summary>
	/// Counts every queryInventory entry, whatever product list follows it.
	/// </summary>
	int Inventories { get { return Count(Log, "GoogleIAB: queryInventory"); } }

	/// <summary>The app config downloads from a plist file holding these dict entries.</summary>
	void LoadAppConfig(string entries)
	{
		string path = Path.Combine(dataPath, "appconfig.plist");
		File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>" + entries + "</dict></plist>");
		GameEngineAppConfig appConfig = GameEngineSingleton<GameEngineAppConfig>.Instance;
		appConfig.appConfigFile = "file://" + path;
		appConfig.isDownloading = false; // the start's download of the placeholder address is left behind
		appConfig.CheckForDownload("Test");
		// Two frames for the file download. The assert shows the log if the download did not
		// finish.
		Frames(2);
		Assert.True(appConfig.hasDownloaded, Log);
	}

	[Fact]
	public void BillingStartsWithTheConfiguredProductsAndRefusesUnknownOnes()
	{
		GameEngineInAppPurchase purchases = StartGame(Product("gold"), Product(""), Product("gems", consumable: true));

		Assert.Equal(new[] { "gold", "", "gems" }, purchases.availableProductsIdentifiers);
		Assert.True(purchases.GetProductByIdentifier("gems").isConsumable);
		Assert.Contains("GoogleIAB: init", Log);
		Assert.Equal(1, Count(Log, "GoogleIAB: queryInventory gold, , gems"));

		// Index 1 is the empty identifier and index 3 is past the end. Both are refused, as is an
		// unknown id, without reaching the plug-in or the failed event.
		Assert.False(purchases.PurchaseProduct(1));
		Assert.False(purchases.PurchaseProduct(3));
		Assert.False(purchases.PurchaseProduct("silver"));
		Assert.DoesNotContain("GoogleIAB: purchase", Log);
		Assert.Empty(failed);
	}

	[Fact]
	public void UnpaidPurchaseByIndexFailsForListenersAndChecksSignaturesAsThePatchSays()
	{
		GameEngineInAppPurchase purchases = StartGame(Product("noads", disablesAds: true));
		// Turned off first, so each purchase can be seen to set signature checking from the
		// config: on without config, off once Signature is false.
		GoogleIAB.setAutoVerifySignatures(false);

		// Without a prepared success the purchase starts but fails, raising failed for noads.
		Assert.True(purchases.PurchaseProduct(0));
		Assert.True(GoogleIAB.autoVerifySignatures);

		LoadAppConfig("<key>PurchaseDialog</key><dict><key>Signature</key><false/></dict>");
		Assert.True(purchases.PurchaseProduct(0));
		Assert.False(GoogleIAB.autoVerifySignatures);

		Assert.Equal(new[] { "noads", "noads" }, failed);
		Assert.Empty(purchased);
		// Neither failure is counted, and neither turns ads off.
		Assert.Equal(0, purchases.GetProductPurchaseCount("noads", null));
		Assert.False(Ads.adsDisabledPermanently);
	}

	[Fact]
	public void PaidOrAlreadyOwnedPurchaseIsCountedInStorageAndAdRemovalTurnsAdsOffForGood()
	{
		GameEngineInAppPurchase purchases = StartGame(Product("noads", disablesAds: true), Product("bonus"));

		BuyPaid(purchases, "noads");
		Assert.Equal(new[] { "noads" }, purchased);
		Assert.True(Ads.adsDisabledPermanently);
		// One ad-status change comes from the ad-removal purchase.
		Assert.Equal(1, adStatusChanges);

		// The stand-in never answers "already owned" (response 7) by itself: it is raised here as
		// the plug-in raises it, after a refused purchase of "bonus".
		Assert.True(purchases.PurchaseProduct("bonus"));
		typeof(GoogleIABManager).GetMethod("RaisePurchaseFailed", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { "Item already owned", 7 });
		Assert.Equal(new[] { "noads", "bonus" }, purchased);
		Assert.Equal(new[] { "bonus" }, failed);

		// After a reset, both counts and the ads flag come back from storage.
		StandIn.Reset();
		GameEngineSingleton<GameEngine>.Initialize();
		purchases = GameEngineSingleton<GameEngineInAppPurchase>.Instance;
		Assert.Equal(1, purchases.GetProductPurchaseCount("noads", null));
		Assert.Equal(1, purchases.GetProductPurchaseCount("bonus", null));
		Assert.True(Ads.adsDisabledPermanently);
	}

	[Fact]
	public void ConsumableIsConsumedFirstAndCountedOnlyWhenConsumptionSucceeds()
	{
		GameEngineInAppPurchase purchases = StartGame(Product("coins", consumable: true));

		// Consuming an item that is not owned raises no purchased event.
		purchases.ConsumeProduct("coins");
		Assert.Empty(purchased);

		BuyPaid(purchases, "coins");
		// The consumable is consumed before it is reported and counted.
		Assert.Contains("GoogleIAB: consumed coins", Log);
		Assert.Equal(new[] { "coins" }, purchased);
		Assert.Equal(1, purchases.GetProductPurchaseCount("coins", null));
		Assert.False(Ads.adsDisabledPermanently);
	}

	[Fact]
	public void InventoryIsAskedOnResumeUntilItArrivedAndRestoreRegistersOwnedItems()
	{
		GameEngineInAppPurchase purchases = StartGame(Product("noads", disablesAds: true));
		Assert.Equal(1, Inventories);

		// Each resume asks for the inventory while no product details have arrived. That gives 1
		// at start and 2 after the first resume. The resume after details arrive is the last to
		// ask, making 3, and later resumes add none.
		StandIn.Pause(true);
		StandIn.Pause(false);
		Assert.Equal(2, Inventories);

		GoogleIAB.AddSkuDetailsForTest(new GoogleSkuInfo { productId = "noads", title = "No ads", price = "1.99 EUR", priceCurrencyCode = "EUR", priceAmountMicros = 1990000 });
		StandIn.Pause(false);
		Assert.Equal("1.99 EUR", purchases.GetProductByIdentifier("noads").formattedPrice);
		Assert.Equal(1.99m, purchases.GetProductByIdentifier("noads").priceDecimal);
		StandIn.Pause(false);
		Assert.Equal(3, Inventories);

		BuyPaid(purchases, "noads");
		// Restore asks for the inventory once more and counts the owned noads again, which gives
		// 2.
		purchases.RestorePurchases();
		Assert.Equal(4, Inventories);
		Assert.Equal(2, purchases.GetProductPurchaseCount("noads", null));
	}

	[Fact]
	public void InAppsAreNotShownWhenConfigDisablesThemBuildLacksThemOrThereAreNoProducts()
	{
		GameEngineInAppPurchase purchases = StartGame(Product("noads", disablesAds: true));
		GameEngineInAppProductDefinition[] products = configuration.inAppProducts;
		Assert.True(purchases.ShouldShowInApps());

		// Empty and null product lists both hide in-apps.
		configuration.inAppProducts = new GameEngineInAppProductDefinition[0];
		Assert.False(purchases.ShouldShowInApps());
		configuration.inAppProducts = null;
		Assert.False(purchases.ShouldShowInApps());

		configuration.inAppProducts = products;
		configuration.inAppSupported = false;
		Assert.False(purchases.ShouldShowInApps());

		configuration.inAppSupported = true;
		// InAppsDisabled from the config hides them even with support and products present.
		LoadAppConfig("<key>Pricing</key><dict><key>InAppsDisabled</key><true/></dict>");
		Assert.False(purchases.ShouldShowInApps());
	}

	[Fact]
	public void InterstitialsShowOnlyWhileAdsAreEnabled()
	{
		GameEngineSingleton<GameEngine>.Initialize();

		// Of the three calls, only the first, with both flags off, is logged.
		Ads.ShowInterstitial();
		Ads.adsDisabledTemporarly = true;
		Ads.ShowInterstitial();
		Ads.adsDisabledTemporarly = false;
		Ads.adsDisabledPermanently = true;
		Ads.ShowInterstitial();

		Assert.Equal(1, Count(Log, "GameEngineAds: show interstitial"));
	}

	[Fact]
	public void AdsOffForGoodAreKeptAcrossRuns()
	{
		GameEngineSingleton<GameEngine>.Initialize();
		Ads.adsDisabledPermanently = true;
		// Setting the permanent flag raises OnAdStatusChanged exactly once.
		Assert.Equal(1, adStatusChanges);

		StandIn.Reset();
		GameEngineSingleton<GameEngine>.Initialize();
		Assert.True(Ads.adsDisabledPermanently);
		Ads.ShowInterstitial();
		Assert.DoesNotContain("GameEngineAds: show interstitial", Log);
	}

	[Fact]
	public void RatingPromptIsAskedNowOrByItsCounts()
	{
		GameEngineSingleton<GameEngine>.Initialize();
		GameEngine engine = GameEngineSingleton<GameEngine>.Instance;
		Assert.Equal(0, EtceteraAndroid.launchesUntilPrompt);

		// Asking now shows the prompt at once and leaves the counts alone. The plain call sets 2
		// launches, 1 hour until the first prompt and 5 hours between prompts.
		engine.AskToRateApp(true);
		Assert.Contains("EtceteraAndroid: rating prompt 'Please support us and rate this game!': ", Log);
		Assert.Equal(0, EtceteraAndroid.launchesUntilPrompt);

		engine.AskToRateApp();
		Assert.Equal(new[] { 2, 1, 5 }, new[] { EtceteraAndroid.launchesUntilPrompt, EtceteraAndroid.hoursUntilFirstPrompt, EtceteraAndroid.hoursBetweenPrompts });
		// MakeAffiliateLink hands this address back unchanged.
		Assert.Equal("https://example.org/game", GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink("https://example.org/game"));
	}
}
