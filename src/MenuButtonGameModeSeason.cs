/*
 * Season button that, on click, may show an interstitial ad and plays the click sound. It stores
 * its definition as the profile's selected game mode and opens the season menu; unlike the quick
 * game button, it leaves the music alone. The base Start must have run first, since it finds
 * menuManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeSeason : MenuButtonGameMode
{
	public MenuGameModeSeason menuGameModeSeason;
	public GameModeDefinition gameModeDefinition;

	public override void Start()	
	{
		base.Start();
	}

	public override void OnClicked()
	{
		PlayAds();

		base.OnClicked();
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition = gameModeDefinition;

		menuManager.ShowMenu(menuGameModeSeason, true, -1);
	}

	public void PlayAds()
	{
		Debug.Log("+++ MenuButtonGameModeSeason click: " + gameModeDefinition.seasonsMenuTitle);

		// An ad is shown only when the title exactly matches one of the three literals below, and
		// every branch makes the same call; any other title, null included, shows no ad.
		if(gameModeDefinition.seasonsMenuTitle == "FRANCE 2016")
		{
			GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial();
		}
		else if(gameModeDefinition.seasonsMenuTitle == "Seasons")
		{
			GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial();
		}
		else if(gameModeDefinition.seasonsMenuTitle == "Leagues")
		{
			GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial();
		}
	}
}
