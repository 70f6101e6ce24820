/*
 * Game mode button that, on click, shows an interstitial ad and plays the click sound. It switches
 * background music when a clip is assigned, stores its definition as the profile's selected game
 * mode and opens the configured menu through the MenuManager found by the base Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeQuickGame : MenuButtonGameMode
{
	public GameModeDefinition gameModeDefinition;
	public Menu menuGameMode;
	public AudioClip audioClipBackgroundMusic;

	public override void Start()	
	{
		base.Start();
	}
		
	public override void OnClicked()
	{
		PlayAds();
		
		base.OnClicked();
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// With no clip assigned, whatever music is already playing keeps going.
		if (audioClipBackgroundMusic!=null) {
		GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipBackgroundMusic;
		GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();			
	}

		GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition = gameModeDefinition;

		menuManager.ShowMenu(menuGameMode, true, -1);
	}
	
	public void PlayAds()
	{
		Debug.Log("+++ MenuButtonGameModeQuickGame click: " + gameModeDefinition.partyMode.ToString ());

		GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial();
	}
}
