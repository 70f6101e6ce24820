/*
 * Drives the match settings screen, where the player picks difficulty, running mode and match
 * length and sees a colored 3D preview of each selected team. Choices are written straight into
 * the shared PlayerProfile singleton, and UpdateOptions repaints the button highlights from it.
 * OnMenuOpen loads the stored options for the current game mode, shows a boy or girl preview per
 * team, and gives each preview camera a fresh render texture shaped like the one captured in
 * Awake. OnNextClicked saves the options and frees those textures, then routes to party mode, side
 * selection or game start; OnMenuClosed also frees them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameSettings : Menu
{
	/// <summary>
	/// Difficulty, running and match-length buttons; UpdateOptions tints exactly one per group with
	/// the active color when the profile value is in range.
	/// </summary>
	public Image imageEasy;
	public Image imageMedium;
	public Image imageHard;
	public Image imagePro;
	public Image imageAutomatic;
	public Image imageManual;
	public Image imageMatchTime2;
	public Image imageMatchTime4;
	public Image imageMatchTime6;
	public Image imageMatchTime8;
	public Image imageMatchTime16;
	
	private MenuManager menuManager;
	
	/// <summary>
	/// Tints that UpdateOptions applies: every button gets the inactive color first, then the
	/// selected one gets the active color.
	/// </summary>
	public Color colorInactiveSettingsButton;
	public Color colorActiveSettingsButton;

	/// <summary>
	/// Each side has a boy and a girl rig with its own camera; OnMenuOpen activates one per side
	/// and points the RawImage at the matching camera's texture.
	/// </summary>
	public GameObject characterPreviewLeft;
	public GameObject characterPreviewRight;
	public GameObject characterPreviewLeftGirl;
	public GameObject characterPreviewRightGirl;
	public GameEngineAnimatedCharacter animatedCharacterLeftGirl;
	public GameEngineAnimatedCharacter animatedCharacterLeft;
	public GameEngineAnimatedCharacter animatedCharacterRightGirl;
	public GameEngineAnimatedCharacter animatedCharacterRight;
	public ChangeCharacterColor changeColorLeft;
	public ChangeCharacterColor changeColorRight;
	public Camera cameraCharacterPreviewLeft;
	public Camera cameraCharacterPreviewRight;
	public Camera cameraCharacterPreviewLeftGirl;
	public Camera cameraCharacterPreviewRightGirl;
	public RawImage rawImageCharacterPreviewLeft;
	public RawImage rawImageCharacterPreviewRight;
	public Image imageLogoTeamLeft;
	public Image imageLogoTeamRight;
	public Transform panelLoading;
	/// <summary>
	/// Copied in Awake from the left camera's scene-assigned target texture, so each texture made
	/// in OnMenuOpen gets the same size, depth and format.
	/// </summary>
	private RenderTextureFormat renderTextureFormat;
	private int renderTextureDepth;
	private int renderTextureWidth;
	private int renderTextureHeight;
	
	public Text labelConfigure;
	
	public Menu menuGameModePartyMode;
	public Menu menuSelectSide;
	public Button buttonNext;
	
	/// <summary>
	/// Row holding the running-mode choice, hidden when the build does not support touch.
	/// </summary>
	public Transform settingRunning;
	
	public override void Awake()
	{
		base.Awake();
		
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		
		// Needs the left preview camera to already have a target texture here, because OnMenuOpen
		// later replaces it with new ones.
		renderTextureFormat = cameraCharacterPreviewLeft.targetTexture.format;
		renderTextureDepth = cameraCharacterPreviewLeft.targetTexture.depth;
		renderTextureWidth = cameraCharacterPreviewLeft.targetTexture.width;
		renderTextureHeight = cameraCharacterPreviewLeft.targetTexture.height;

	}
	
	public override void OnMenuOpen()
	{
		// The 2-minute button only appears for party-mode game modes; UpdateOptions highlights it
		// when time is 4.
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode)
		{
			labelConfigure.text = "CONFIGURE PARTY MODE";
			imageMatchTime2.gameObject.SetActive(true);
		}
		else
		{
			imageMatchTime2.gameObject.SetActive(false);
			labelConfigure.text = "CONFIGURE";
		}
		
		panelLoading.gameObject.SetActive(false);
		
		if(!GameEngine.buildConfiguration.touchSupported)
		{
			settingRunning.gameObject.SetActive(false);
		}
		
		GameEngineSingleton<GameEngine>.Instance.location = "MenuOptions";
		
		base.OnMenuOpen();
		
		// Loads before UpdateOptions so the highlights show the stored values for this game mode
		// rather than those of the last mode.
		GameEngineSingleton<PlayerProfile>.Instance.LoadGameOptionsForCurrentGameMode();
		
		UpdateOptions();
		
		
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.isWoman)
		{
			characterPreviewLeftGirl.gameObject.SetActive(true);
			characterPreviewLeft.gameObject.SetActive(false);
			
			// The color changer must target whichever rig is visible, or the color would be
			// applied to a hidden model.
			changeColorLeft.character = animatedCharacterLeftGirl;
		}
		else
		{
			characterPreviewLeftGirl.gameObject.SetActive(false);
			characterPreviewLeft.gameObject.SetActive(true);
			
			changeColorLeft.character = animatedCharacterLeft;
		}
		
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.isWoman)
		{
			characterPreviewRightGirl.gameObject.SetActive(true);
			characterPreviewRight.gameObject.SetActive(false);
			
			changeColorRight.character = animatedCharacterRightGirl;
		}
		else
		{
			characterPreviewRightGirl.gameObject.SetActive(false);
			characterPreviewRight.gameObject.SetActive(true);
			
			changeColorRight.character = animatedCharacterRight;
		}
		
		changeColorLeft.teamDefinition = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1;
		changeColorRight.teamDefinition = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2;
		
		
		// Color 0 is applied once here; the stored team colors replace it further down.
		changeColorLeft.SetColor(0);
		changeColorRight.SetColor(0);
		
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 == null || GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo == null)
		{
			imageLogoTeamLeft.gameObject.SetActive(false);
		}
		else
		{
			imageLogoTeamLeft.gameObject.SetActive(true);
			imageLogoTeamLeft.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
		}
		
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 == null || GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo == null)
		{
			imageLogoTeamRight.gameObject.SetActive(false);
		}
		else
		{
			imageLogoTeamRight.gameObject.SetActive(true);
			imageLogoTeamRight.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
		}
		
		
		// Four new textures are made on every open and only freed by DestroyRenderTextures, so
		// each open must be matched by a close or a Next.
		cameraCharacterPreviewLeft.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
		cameraCharacterPreviewLeft.targetTexture.Create();
		cameraCharacterPreviewRight.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
		cameraCharacterPreviewRight.targetTexture.Create();
		cameraCharacterPreviewLeftGirl.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
		cameraCharacterPreviewLeftGirl.targetTexture.Create();
		cameraCharacterPreviewRightGirl.targetTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, renderTextureDepth, renderTextureFormat);
		cameraCharacterPreviewRightGirl.targetTexture.Create();
		
		
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.isWoman)
		{
			rawImageCharacterPreviewLeft.texture = cameraCharacterPreviewLeftGirl.targetTexture;
		}
		else
		{
			rawImageCharacterPreviewLeft.texture = cameraCharacterPreviewLeft.targetTexture;
		}

		if(GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.isWoman)
		{
			rawImageCharacterPreviewRight.texture = cameraCharacterPreviewRightGirl.targetTexture;
		}
		else
		{
			rawImageCharacterPreviewRight.texture = cameraCharacterPreviewRight.targetTexture;
		}


		// Same team on both sides with equal color indices would look identical, so the right side
		// is moved to another index: 1 becomes 0, any other index becomes 1 (for example 0,0 gives
		// 0,1 and 3,3 gives 3,1).
		if(changeColorLeft.teamDefinition == changeColorRight.teamDefinition && GameEngineSingleton<PlayerProfile>.Instance.teamColors[0] == GameEngineSingleton<PlayerProfile>.Instance.teamColors[1])
		{
			GameEngineSingleton<PlayerProfile>.Instance.teamColors[1] = (GameEngineSingleton<PlayerProfile>.Instance.teamColors[1] == 1 ? 0 : 1);
		}
		
		// The color changers keep the current index; OnNextClicked copies it back into teamColors.
		changeColorLeft.colorIndex = GameEngineSingleton<PlayerProfile>.Instance.teamColors[0];
		changeColorRight.colorIndex = GameEngineSingleton<PlayerProfile>.Instance.teamColors[1];
		
		changeColorLeft.SetColor(GameEngineSingleton<PlayerProfile>.Instance.teamColors[0]);
		changeColorRight.SetColor(GameEngineSingleton<PlayerProfile>.Instance.teamColors[1]);
		
	}
	
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
		
		// Gives controller or keyboard focus to Next, but only when it can be pressed.
		if(buttonNext.interactable)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		}
	}
	
	/// <summary>
	/// Frees the four preview textures that OnMenuOpen created.
	/// </summary>
	public void DestroyRenderTextures()
	{
		// Only the left camera is checked, which relies on all four textures being created and
		// cleared together. After a first call it is null, so a second call (Next followed by
		// OnMenuClosed) does nothing.
		if(cameraCharacterPreviewLeft.targetTexture != null)
		{
			RenderTexture targetTextureA = cameraCharacterPreviewLeft.targetTexture;
			RenderTexture targetTextureB = cameraCharacterPreviewRight.targetTexture;
			RenderTexture targetTextureC = cameraCharacterPreviewLeftGirl.targetTexture;
			RenderTexture targetTextureD = cameraCharacterPreviewRightGirl.targetTexture;
			
			
			// The cameras are detached before Release and Destroy so that none renders into a
			// freed texture.
			cameraCharacterPreviewLeft.targetTexture = null; 
			cameraCharacterPreviewRight.targetTexture = null; 
			cameraCharacterPreviewLeftGirl.targetTexture = null; 
			cameraCharacterPreviewRightGirl.targetTexture = null; 
			
			
			targetTextureA.Release();
			Destroy(targetTextureA);
			
			targetTextureB.Release();
			Destroy(targetTextureB);
			
			targetTextureC.Release();
			Destroy(targetTextureC);
			
			targetTextureD.Release();
			Destroy(targetTextureD);
			
			cameraCharacterPreviewLeft.targetTexture = null; 
			cameraCharacterPreviewRight.targetTexture = null; 
			cameraCharacterPreviewLeftGirl.targetTexture = null; 
			cameraCharacterPreviewRightGirl.targetTexture = null; 
		}
		
	}
	
	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		
		// Hides all four rigs, whichever of them was shown, before the textures behind them are
		// freed.
		characterPreviewLeft.gameObject.SetActive(false);
		characterPreviewRight.gameObject.SetActive(false);
		characterPreviewLeftGirl.gameObject.SetActive(false);
		characterPreviewRightGirl.gameObject.SetActive(false);
		
		DestroyRenderTextures();
	}
	
	
	
	/// <summary>
	/// Repaints highlights from the profile values only; it changes nothing in the profile.
	/// </summary>
	public void UpdateOptions()
	{
		imageEasy.color = colorInactiveSettingsButton;
		imageMedium.color = colorInactiveSettingsButton;
		imageHard.color = colorInactiveSettingsButton;
		imagePro.color = colorInactiveSettingsButton;


		imageAutomatic.color = colorInactiveSettingsButton;
		imageManual.color = colorInactiveSettingsButton;

		imageMatchTime4.color = colorInactiveSettingsButton;
		imageMatchTime6.color = colorInactiveSettingsButton;
		imageMatchTime8.color = colorInactiveSettingsButton;
		imageMatchTime16.color = colorInactiveSettingsButton;
		imageMatchTime2.color = colorInactiveSettingsButton;
		
		
		// autoRun true selects Automatic, false selects Manual.
		if(GameEngineSingleton<PlayerProfile>.Instance.autoRun)
		{
			imageAutomatic.color = colorActiveSettingsButton;
		}
		else
		{
			imageManual.color = colorActiveSettingsButton;
		}
		
		
		// Levels 0 to 3 map to Easy, Medium, Hard and Pro; any other value leaves the whole
		// difficulty row inactive.
		if(GameEngineSingleton<PlayerProfile>.Instance.level == 0)
		{
			imageEasy.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<PlayerProfile>.Instance.level == 1)
		{
			imageMedium.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<PlayerProfile>.Instance.level == 2)
		{
			imageHard.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<PlayerProfile>.Instance.level == 3)
		{
			imagePro.color = colorActiveSettingsButton;
		}
		

		// Time indices 0, 1, 2, 3 and 4 map to the 4, 6, 8, 16 and 2 buttons; an out-of-range
		// index highlights none of them.
		if(GameEngineSingleton<PlayerProfile>.Instance.time == 0)
		{
			imageMatchTime4.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<PlayerProfile>.Instance.time == 1)
		{
			imageMatchTime6.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<PlayerProfile>.Instance.time == 2)
		{
			imageMatchTime8.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<PlayerProfile>.Instance.time == 3)
		{
			imageMatchTime16.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<PlayerProfile>.Instance.time == 4) // Party mode 2 mins
		{
			imageMatchTime2.color = colorActiveSettingsButton;
		}
	}
	
	/// <summary>
	/// UI callback; like the other setting handlers it only changes the profile in memory, and
	/// saving happens in OnNextClicked.
	/// </summary>
	public void OnRunningChanged(bool isAutomatic)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		GameEngineSingleton<PlayerProfile>.Instance.autoRun = isAutomatic;
		
		UpdateOptions();
	}
	
	/// <summary>
	/// The index is stored as given, with no range check; UpdateOptions leaves the row blank for
	/// unknown values.
	/// </summary>
	public void OnDifficultyChanged(int difficulty)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		GameEngineSingleton<PlayerProfile>.Instance.level = difficulty;
		
		UpdateOptions();
	}
	
	public void OnMatchTimeChanged(int time)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		GameEngineSingleton<PlayerProfile>.Instance.time = time;
		
		UpdateOptions();
	}
	
	
	/// <summary>
	/// Puts the color picks and the options into the profile and saves them, then frees the
	/// previews before moving to the next menu.
	/// </summary>
	public void OnNextClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		
		GameEngineSingleton<PlayerProfile>.Instance.teamColors[0] = changeColorLeft.colorIndex;
		GameEngineSingleton<PlayerProfile>.Instance.teamColors[1] = changeColorRight.colorIndex;
		
		GameEngineSingleton<PlayerProfile>.Instance.SaveGameOptionsForCurrentGameMode();
		
		DestroyRenderTextures();
		
		// Party mode hands off to its own menu and skips the single-player team setup below.
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode)
		{
			menuManager.ShowMenu(menuGameModePartyMode, true, -1.0f);
			
			return;
		}
		
		// Single player: slot 0 plays for Team1 and slots 1 to 3 are marked NotSet.
		GameEngineSingleton<PlayerProfile>.Instance.players = 1;
		GameEngineSingleton<PlayerProfile>.Instance.playersTeam[0] = Game.Team.Team1;
		GameEngineSingleton<PlayerProfile>.Instance.playersTeam[1] = Game.Team.NotSet;
		GameEngineSingleton<PlayerProfile>.Instance.playersTeam[2] = Game.Team.NotSet;
		GameEngineSingleton<PlayerProfile>.Instance.playersTeam[3] = Game.Team.NotSet;
		
		// Side selection is only offered for soccer with at least two connected controllers;
		// otherwise the match starts from this menu.
		if(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.gameMode == GameEngineGameModeDefinition.GameMode.SOCCER && GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount() >= 2)
		{
			menuManager.ShowMenu(menuSelectSide, true, -1.0f);
		}
		else
		{
			menuManager.StartGame(menuManager.CurrentMenu);
		}
	}
	
	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		// Leaves without calling SaveGameOptionsForCurrentGameMode, so changes made here are not
		// saved.
		menuManager.BackMenu();
	}
	
	public void OnOptionsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
	}
}
