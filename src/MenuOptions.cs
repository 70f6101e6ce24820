/*
 * Drives an options screen where each button handler applies a change to a shared engine singleton
 * for quality, audio mute or purchase restore. UpdateOptions then repaints the buttons from that
 * singleton's current state, not from the clicked value. Opening the menu repaints the buttons and
 * shows or hides the restore-purchases panel. The MenuManager found in Awake is used only to go
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.AmbientOcclusionGenerator;

public class MenuOptions : Menu {
	public Image imageQualityLow;
	public Image imageQualityMedium;
	public Image imageQualityHigh;
	public Image imageSoundOn;
	public Image imageSoundOff;
	MenuManager menuManager;
	public Color colorInactiveSettingsButton;
	
	public Color colorActiveSettingsButton;

	public Transform panelRestorePurchases;
		
	// Use this for initialization
	override public void Awake () {
		base.Awake();
		// Looks up the scene object named MenuManager once, and OnBackClicked depends on this
		// reference.
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	public override void OnMenuOpen() {
		base.OnMenuOpen();
		UpdateOptions();
		
		// The restore panel is hidden when in-app purchases should not be shown or when the app
		// config sets Pricing/RemoveAdsInAppDisabled to true; either condition alone hides it.
		if (GameEngineSingleton<GameEngineInAppPurchase>.Instance.ShouldShowInApps() == false ||
			GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/RemoveAdsInAppDisabled", false) == true
			 ) {						
			panelRestorePurchases.gameObject.SetActive(false);
		} else {
			panelRestorePurchases.gameObject.SetActive(true);
		}
	}

	public override void OnMenuClosed() {
		base.OnMenuClosed();
	}



	public void UpdateOptions () {
		// Every button is reset to the inactive color first, so that exactly one sound button and
		// at most one quality button end up highlighted. If the quality level is none of Low,
		// Medium or High, no quality button is highlighted.
		imageQualityLow.color = colorInactiveSettingsButton;
		imageQualityMedium.color = colorInactiveSettingsButton;
		imageQualityHigh.color = colorInactiveSettingsButton;
		imageSoundOn.color = colorInactiveSettingsButton;
		imageSoundOff.color = colorInactiveSettingsButton;

		if (GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio) {			
			imageSoundOff.color = colorActiveSettingsButton;
		} else {
			imageSoundOn.color = colorActiveSettingsButton;
		}
		
		if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Low) {
			imageQualityLow.color = colorActiveSettingsButton;
		} else if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Medium) {
			imageQualityMedium.color = colorActiveSettingsButton;
		} else if (GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.High) {
			imageQualityHigh.color = colorActiveSettingsButton;
		}
	}

	
	public void OnQualityChanged (int quality) {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineQuality>.Instance.SetQualityLevel(quality);
		UpdateOptions();
	}

	public void OnAudioChanged (bool muted) {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// The mute flag is written before UpdateOptions so the highlight shows the new value, and
		// the music is then stopped or started to match it.
		GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = muted;
		UpdateOptions();
		
		if (GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio) {
			 GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
		} else {
	       GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
	   }
	}


	public void OnRestorePurchases() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.RestorePurchases();
	}
	

	public void OnBackClicked () {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.BackMenu();
	}



	
	
	
	
}
