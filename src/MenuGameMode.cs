/*
 * Game mode selection menu. On each open it clears the profile's return-to-menu target and sets
 * the background music to the standard clip. Back returns to the main menu, while options only
 * plays the click sound. The MenuManager is looked up by object name in Awake, before any button
 * can use it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameMode : Menu
{
	public MenuGameModeSeason menuGameModeSeason;
	public Transform panelGameModes;
	public GameModeNode perfabGameModeNode;
	public Text labelNoVideo;
	public Menu menuMain;
	MenuManager menuManager;
	float timeBeforeHideNoVideo;
	bool purchaseInProgress;
	public AudioClip audioClipStandard;
	
	public override void Awake()
	{
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}
	
	public override void OnMenuOpen()
	{
		base.OnMenuOpen ();
		
		// Clearing the target here means a later match has no menu to return to unless another
		// menu sets it again.
		GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = null;

		// The clip is replaced and restarted only when it differs, so music already on the
		// standard clip keeps playing without a restart.
		if (GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip != audioClipStandard) {
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipStandard;
			GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
		}
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.ShowMenu(menuMain, true, -1);
	}

	public void OnOptionsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	}
}
