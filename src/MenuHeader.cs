/*
 * Keeps the menu header's Remove Ads and leaderboard buttons shown or hidden to suit the build,
 * the ad and purchase state, and remote app config. UpdateHeader runs once in Awake and again on
 * each product purchase or app-config download, through static events that OnDestroy unsubscribes
 * from. The other handlers play a click and open the options menu, start a purchase, or show
 * leaderboards.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuHeader : MonoBehaviour 
{

	public MenuOptions menuOptions;
	public Button buttonNoAds;
	public Button buttonLeaderboards;

	public void Awake()
	{
		// The engine singleton is initialized before UpdateHeader reads its ads, storage, purchase
		// and config services.
		GameEngineSingleton<GameEngine>.Initialize();
		// The events are static, so these handlers stay registered until OnDestroy removes them.
		GameEngineInAppPurchase.productPurchasedEvent += OnProductPurchased;
		GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;

		UpdateHeader();
	}

	public void OnAppConfigDownloaded()
	{
		UpdateHeader();
	}


	public void UpdateHeader()
	{
		// Shown unless the build has no leaderboards, as the last check below tells.
		buttonLeaderboards.gameObject.SetActive(true);

		if(GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently || GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.PAID || !GameEngineSingleton<GameEngineInAppPurchase>.Instance.ShouldShowInApps())
		{

			buttonNoAds.gameObject.SetActive(false);
		}
		else
		{
			buttonNoAds.gameObject.SetActive(false);
		}

		if(GameEngine.buildConfiguration.inAppSupported == false)
		{
			buttonNoAds.gameObject.SetActive(false);
		}
		
		// A remote config flag can hide the button without a new build; the button stays as it is
		// when the key is missing, because the default is false.
		if(GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/RemoveAdsInAppDisabled", false))
		{
			buttonNoAds.gameObject.SetActive(false);
		}

		if(GameEngine.buildConfiguration.leaderboardsSupported == false)
		{
			buttonLeaderboards.gameObject.SetActive(false);
		}
	}



	public void OnMenuOptions()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		GameObject.Find("MenuManager").GetComponent<MenuManager>().ShowMenu(menuOptions, true, -1.0f);
	}
	
	public void OnNoAdsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		// Buys the first product listed in the build configuration; an empty list would make this
		// index throw.
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct(GameEngine.buildConfiguration.inAppProducts[0].identifier);
	}
	

	public void OnGameCenterClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		GameEngineSingleton<GameEngineGameCenter>.Instance.ShowLeaderboards();
	}



	/// <summary>
	/// Unsubscribing stops the static events from calling into a destroyed header.
	/// </summary>
	public void OnDestroy()
	{
		GameEngineInAppPurchase.productPurchasedEvent -= OnProductPurchased;
		GameEngineAppConfig.appConfigDownloadedEvent -= OnAppConfigDownloaded;
	}

	public void OnProductPurchased(string productId)
	{
		UpdateHeader();
	}

}
