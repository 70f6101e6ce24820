/*
 * Builds the menu scene by hand and drives its menus through the manager, checking which menus are
 * open, current or active and what the engine logs. Scene creates the app config and an inactive
 * root that holds the manager. Each test then adds its menus under that root and fills their
 * fields with Wire or Prefab. Only then does it call Open, which sets the initial menu and
 * activates the root, so the components' start-up finds every field already in place. Config swaps
 * the downloaded app config for a local plist, and GameLoadAsked tells whether a load of the Game
 * scene was requested.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Prime31;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus built as the "Menu" scene holds them: a root created inactive, an object named
/// "MenuManager" with MenuManager and an AudioSource, the menus wired by their fields, then the
/// root activated. The bundle-identifier checks ask to quit and stay in force; the tests run behind
/// them.
/// </summary>
public class MenuTests : TestWorld
{
	/// <summary>
	/// Stays inactive until Open, so components added under it do not wake before their fields are
	/// set.
	/// </summary>
	GameObject root;
	MenuManager manager;

	/// <summary>
	/// Both accessors look the singleton up on every use rather than caching it, so they follow the
	/// current instance.
	/// </summary>
	PlayerProfile profile { get { return GameEngineSingleton<PlayerProfile>.Instance; } }
	GameEngineAudio audio { get { return GameEngineSingleton<GameEngineAudio>.Instance; } }

	/// <summary>The controllers' axes outlive StandIn.Reset.</summary>
	public override void Dispose()
	{
		// Puts back the horizontal axes that the side-selection test moves for players 0 and 1,
		// then lets the base class tear the world down.
		ReInput.players.GetPlayer(0).SetAxis("Move Horizontal", 0f);
		ReInput.players.GetPlayer(1).SetAxis("Move Horizontal", 0f);
		base.Dispose();
	}

	/// <summary>
	/// Leaves the root inactive with only the manager and its AudioSource under it; callers add
	/// their menus and then call Open.
	/// </summary>
	void Scene()
	{
		// The app config is there before the engine starts and counts as downloading, so the
		// placeholder bucket is never asked; Config() hands it a file instead.
		GameObject config = new GameObject("GameEngineAppConfig");
		// The flag is set while the object is inactive, so the config's own start-up already sees
		// it when the object is activated.
		config.SetActive(false);
		config.AddComponent<GameEngineAppConfig>().isDownloading = true;
		config.SetActive(true);
		root = new GameObject("Canvas");
		root.SetActive(false);
		GameObject managerObject = Child(root, "MenuManager");
		managerObject.AddComponent<AudioSource>();
		manager = managerObject.AddComponent<MenuManager>();
	}

	/// <summary>
	/// The initial menu is set while the root is still inactive. Activation and one frame then let
	/// every component under the root start.
	/// </summary>
	void Open(Menu initial)
	{
		manager.intialMenu = initial;
		root.SetActive(true);
		Frames(1);
	}

	/// <summary>
	/// Callers pass only the inner key/value pairs, for example a Pricing key with its dict. Each
	/// call replaces the whole file, so entries from an earlier call are gone.
	/// </summary>
	void Config(string dict)
	{
		string file = Path.Combine(dataPath, "appconfig.plist");
		File.WriteAllText(file, "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict>" + dict + "</dict></plist>");
		GameEngineAppConfig config = GameEngineSingleton<GameEngineAppConfig>.Instance;
		config.appConfigFile = "file://" + file;
		// Clearing both flags lets CheckForDownload start a fresh download, even after the one
		// Scene held back and any earlier Config call.
		config.isDownloading = config.hasDownloaded = false;
		config.CheckForDownload("Test");
		Frames(1);
	}

	/// <summary>
	/// The active state is set before parenting. SetParent with false keeps the local transform as
	/// created instead of preserving the world position.
	/// </summary>
	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject child = new GameObject(name);
		child.SetActive(active);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
	{
		return Child(parent, name, active).AddComponent<T>();
	}

	/// <summary>Every unset object, panel and UI field of c gets its own child, as in the scene.</summary>
	static T Wire<T>(T c) where T : Component
	{
		// Only public fields declared outside GameEngineMenu that are still null are filled, so
		// fields the test set earlier are kept.
		foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.DeclaringType != typeof(GameEngineMenu) && f.GetValue(c) == null))
		{
			// Each child is named after its field. Graphic and Selectable fields get a component
			// of the field's exact type. Fields of any other type are left null.
			if (f.FieldType == typeof(GameObject))
				f.SetValue(c, Child(c.gameObject, f.Name));
			else if (f.FieldType == typeof(Transform))
				f.SetValue(c, Child(c.gameObject, f.Name).transform);
			else if (typeof(Graphic).IsAssignableFrom(f.FieldType) || typeof(Selectable).IsAssignableFrom(f.FieldType))
				f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(f.FieldType));
		}
		return c;
	}

	/// <summary>A dialog prefab: dormant under an inactive holder, cloned with Instantiate.</summary>
	static T Prefab<T>() where T : Menu
	{
		// The holder is inactive under a new Prefabs object, so the dialog is active itself but
		// not in the hierarchy. Instantiate yields an active clone at the scene root.
		return Wire(Add<T>(Child(new GameObject("Prefabs"), "Holder", false), typeof(T).Name));
	}

	static void Click(Button button)
	{
		// Calls the click handler directly with event data that has no EventSystem. The default
		// left button makes onClick fire only if the button is active and interactable.
		button.OnPointerClick(new PointerEventData(null));
	}

	/// <summary>An asset as the loader makes one for art that is not there.</summary>
	static T Asset<T>(string name) where T : Object
	{
		// Passing true allows a nonpublic parameterless constructor, so the asset is made without
		// loading any data.
		T asset = (T)System.Activator.CreateInstance(typeof(T), true);
		asset.name = name;
		return asset;
	}

	bool GameLoadAsked()
	{
		bool loaded = false;
		// The flag is set only if StandIn runs the Game callback during the one frame after it is
		// registered.
		StandIn.RegisterScene("Game", () => loaded = true);
		Frames(1);
		return loaded;
	}

	static int Count(string text, string part)
	{
		// Counts non-overlapping occurrences. For example, "aXbXc" split on "X" gives 3 parts, so
		// the count is 2.
		return text.Split(part).Length - 1;
	}

	[Fact]
	public void ManagerShowsGoesBackPushesPopsPlaysTheClickAndStartsTheGame()
	{
		Scene();
		manager.ButtonClickSound = Asset<AudioClip>("Click");
		manager.canvasLoading = Child(root, "CanvasLoading", false);
		Menu first = Add<Menu>(root, "First"), second = Add<Menu>(root, "Second", false), dialog = Add<Menu>(root, "Dialog", false);
		CanvasGroup group = first.gameObject.AddComponent<CanvasGroup>();
		// With this delay the second menu is still closed 28 frames after ShowMenu and open by 31.
		second.openDelayTime = 0.5f;
		Open(first);
		Assert.True(first.IsOpen);

		// ShowMenu hides the current menu at once and records it as the new menu's previousMenu.
		// BackMenu later reads that field and clears it.
		manager.ShowMenu(second);
		Assert.False(first.gameObject.activeSelf);
		Assert.Same(first, second.previousMenu);
		Frames(28);
		Assert.False(second.IsOpen);
		Frames(3);
		Assert.True(second.IsOpen);

		manager.BackMenu();
		Assert.True(first.IsOpen && !second.IsOpen);
		Assert.Null(first.previousMenu);

		// PushMenu keeps the menu below open and only turns off its CanvasGroup's interactable
		// flag. PopMenu turns it back on and leaves that menu current.
		manager.PushMenu(dialog);
		Assert.True(dialog.IsOpen && first.IsOpen && !group.interactable);
		manager.PopMenu();
		Assert.True(!dialog.IsOpen && group.interactable);
		Assert.Same(first, manager.CurrentMenu);

		// A null argument still plays the manager's click clip on the effects source.
		manager.PlayButtonClickSound(null);
		Assert.Same(manager.ButtonClickSound, audio.audioSourceEffects.lastOneShotClip);

		// StartGame hides the given menu, shows canvasLoading and requests the Game scene.
		manager.StartGame(first);
		Assert.True(!first.gameObject.activeSelf && manager.canvasLoading.activeSelf);
		Assert.True(GameLoadAsked());
	}

	/// <summary>
	/// The button listeners are persistent, so the menu's methods are called by name when Click
	/// fires onClick.
	/// </summary>
	MenuMain Main()
	{
		Scene();
		Background background = Add<Background>(root, "Background");
		background.backgroundMain = Add<Image>(background.gameObject, "BackgroundMain");
		background.background = Add<Image>(background.gameObject, "BackgroundOther");
		GameObject mainObject = Child(root, "MenuMain");
		mainObject.AddComponent<AudioSource>();
		MenuMain main = Wire(mainObject.AddComponent<MenuMain>());
		main.background = background;
		// Its name is what profile.returnToMenuAfterGame is matched against in the return test.
		main.backToMenus = new Menu[] { Add<Menu>(root, "MenuSeason", false) };
		main.prefabDialog = Prefab<Dialog>();
		main.menuGameMode = Add<MenuGameMode>(root, "MenuGameMode", false);
		main.buttonAudio.onClick.AddPersistentListener(main, "OnAudioClicked");
		main.buttonPlay.onClick.AddPersistentListener(main, "OnPlayClicked");
		return main;
	}

	[Fact]
	public void MainMenuMutesAndUnmutesAndPlayShowsTheGameModesAfterTheInterstitial()
	{
		MenuMain main = Main();
		Open(main);
		Assert.Same(main, manager.CurrentMenu);
		Assert.True(audio.audioSourceBackground.isPlaying);

		Click(main.buttonAudio);
		Assert.True(audio.muteAllAudio && !audio.audioSourceBackground.isPlaying);
		Assert.True(main.imageSoundOff.enabled && !main.imageSoundOn.enabled);
		Click(main.buttonAudio);
		Assert.True(!audio.muteAllAudio && audio.audioSourceBackground.isPlaying && main.imageSoundOn.enabled);

		Click(main.buttonPlay);
		Assert.Same(main.menuGameMode, manager.CurrentMenu);
		Assert.Same(main, main.menuGameMode.previousMenu);
		// The interstitial must be logged before the game-mode menu opens. InRange fails if either
		// entry is missing, since IndexOf then gives -1, or if they come in the other order.
		Assert.InRange(Log.IndexOf("show interstitial"), 0, Log.IndexOf("opening 'MenuGameMode'"));
	}

	[Fact]
	public void MainMenuOffersANewerVersionAndAsksBeforeQuitting()
	{
		MenuMain main = Main();
		Config("<key>Global</key><dict><key>LatestVersion_Android</key><string>1.1</string></dict>");
		Open(main);
		Dialog update = (Dialog)manager.CurrentMenu;
		Assert.Equal("NEW VERSION AVAILABLE", update.labelHeader.text);
		// The right button opens the store address from the build configuration and closes the
		// dialog, leaving the main menu current.
		update.OnRightButtonClicked();
		Assert.Contains("Application.OpenURL: " + GameEngine.buildConfiguration.appStoreURL, Log);
		Assert.Same(main, manager.CurrentMenu);

		// Quits are counted before and after, because the log can already hold Application.Quit
		// entries.
		int quits = Count(Log, "Application.Quit");
		main.OnAskQuit();
		Dialog ask = (Dialog)manager.CurrentMenu;
		Assert.True(main.quitDialogOpen && ask.panelButtonLeft.activeSelf && ask.panelButtonRight.activeSelf);
		// The right button declines, closing the dialog with no quit. On a second dialog the left
		// button confirms and adds exactly one quit.
		ask.OnRightButtonClicked();
		Assert.False(main.quitDialogOpen);
		Assert.Equal(quits, Count(Log, "Application.Quit"));
		main.OnAskQuit();
		((Dialog)manager.CurrentMenu).OnLeftButtonClicked();
		Assert.Equal(quits + 1, Count(Log, "Application.Quit"));
	}

	[Fact]
	public void MainMenuReturnsToTheMenuNamedAfterAGameAndSetsUpTheDemo()
	{
		MenuMain main = Main();
		// The name is set before Open, so the main menu starts by showing the matching back-to
		// menu instead of itself, then clears the name.
		profile.returnToMenuAfterGame = "MenuSeason";
		Open(main);
		Assert.Same(main.backToMenus[0], manager.CurrentMenu);
		Assert.True(main.backToMenus[0].IsOpen && !main.gameObject.activeSelf);
		Assert.Null(profile.returnToMenuAfterGame);

		// Seeds Unity's random generator, so any random choice LoadDemo makes is the same on every
		// run.
		Random.InitState(7);
		// Starts at 2 to show that LoadDemo sets players back to 0.
		profile.players = 2;
		main.LoadDemo();
		Assert.Contains("QuickGame", profile.selectedGameModeDefinition.name);
		Assert.True(profile.demo && profile.players == 0 && profile.level == 2 && profile.returnToMenuAfterGame == "");
		Assert.Equal(new[] { 0, 1 }, profile.teamColors);
		Assert.True(GameLoadAsked());
	}

	[Fact]
	public void DialogShowsLabelledButtonsPopsBeforeItsCallbackUnlessToldNotToAndIsDestroyedWhenClosed()
	{
		Scene();
		Menu below = Add<Menu>(root, "Below");
		Open(below);
		// The clone is pushed rather than the prefab, so closing destroys only the clone.
		Dialog dialog = Object.Instantiate(Prefab<Dialog>());
		dialog.labelButtonRight.text = "OK";
		bool poppedFirst = false;
		// Records whether the dialog had already been popped when its callback ran.
		dialog.onRightButton = () => poppedFirst = manager.CurrentMenu == below;
		manager.PushMenu(dialog);
		Assert.True(!dialog.panelButtonLeft.activeSelf && dialog.panelButtonRight.activeSelf && !dialog.panelButtonMiddle.activeSelf);
		dialog.OnRightButtonClicked();
		Assert.True(poppedFirst);
		// The object is destroyed after the frame. Unity's overloaded == then reports the dead
		// dialog as null.
		Frames(1);
		Assert.True(dialog == null);

		DialogImageAndText image = Object.Instantiate(Prefab<DialogImageAndText>());
		// With this flag off, the left button runs only its callback and keeps the dialog current.
		// The right button still runs its callback and closes.
		image.closeOnLeftButtonClicked = false;
		int calls = 0;
		image.onLeftButton = () => calls++;
		image.onRightButton = () => calls++;
		manager.PushMenu(image);
		image.OnLeftButtonClicked();
		Assert.True(image.IsOpen && manager.CurrentMenu == image);
		image.OnRightButtonClicked();
		Assert.True(calls == 2 && manager.CurrentMenu == below);

		DialogTutor tutor = Object.Instantiate(Prefab<DialogTutor>());
		// Pushing the tutor dialog stops time. With this flag set, a button click leaves the
		// dialog current.
		tutor.dontCloseOnButtonClick = true;
		manager.PushMenu(tutor);
		Assert.Equal(0f, Time.timeScale);
		tutor.OnLeftButtonClicked();
		Assert.Same(tutor, manager.CurrentMenu);
	}

	MenuOptions Options(out Menu main)
	{
		Scene();
		// Green marks the chosen setting and black the others in every image check below.
		MenuOptions options = Wire(Add<MenuOptions>(root, "MenuOptions", false));
		options.colorActiveSettingsButton = Color.green;
		options.colorInactiveSettingsButton = Color.black;
		main = Add<Menu>(root, "MenuMain");
		Open(main);
		return options;
	}

	[Fact]
	public void OptionsLightQualityAndSoundAsTheyStandAndChangeThemForLaterRuns()
	{
		// Level 1 shows as Medium: after ShowMenu only the medium image is green.
		QualitySettings.SetQualityLevel(1);
		Menu main;
		MenuOptions options = Options(out main);
		manager.ShowMenu(options);
		Assert.Equal(new[] { Color.black, Color.green, Color.black, Color.green, Color.black },
			new[] { options.imageQualityLow, options.imageQualityMedium, options.imageQualityHigh, options.imageSoundOn, options.imageSoundOff }.Select(i => i.color));

		// Quality 0 lights Low, and muting lights the sound-off image and stops the background
		// music.
		options.OnQualityChanged(0);
		options.OnAudioChanged(true);
		Assert.Equal(new[] { Color.green, Color.black, Color.black, Color.black, Color.green },
			new[] { options.imageQualityLow, options.imageQualityMedium, options.imageQualityHigh, options.imageSoundOn, options.imageSoundOff }.Select(i => i.color));
		Assert.True(audio.muteAllAudio && !audio.audioSourceBackground.isPlaying);
		options.OnBackClicked();
		Assert.Same(main, manager.CurrentMenu);

		// After a reset, QualitySettings is put at level 2, yet GameEngineQuality starts at Low
		// and mute is still on. The menu's choices are therefore kept across runs.
		StandIn.Reset();
		QualitySettings.SetQualityLevel(2);
		GameEngineSingleton<GameEngineQuality>.Initialize();
		Assert.Equal(GameEngineQuality.QualityLevel.Low, GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum());
		Assert.True(audio.muteAllAudio);
	}

	[Fact]
	public void RestoreShowsOnlyWithInAppsAndTheHeaderFollowsConfigAndPurchases()
	{
		Menu main;
		MenuOptions options = Options(out main);
		MenuHeader header = Wire(Add<MenuHeader>(root, "MenuHeader", false));
		header.menuOptions = options;
		// The header is activated only after menuOptions is set. A frame then lets its start-up
		// decide which buttons show.
		header.gameObject.SetActive(true);
		Frames(1);
		Assert.False(header.buttonNoAds.gameObject.activeSelf);
		Assert.True(header.buttonLeaderboards.gameObject.activeSelf);
		// UpdateHeader reads this flag again each time it runs.
		GameEngine.buildConfiguration.leaderboardsSupported = false;
		header.UpdateHeader();
		Assert.False(header.buttonLeaderboards.gameObject.activeSelf);

		header.OnMenuOptions();
		Assert.True(options.IsOpen && options.panelRestorePurchases.gameObject.activeSelf);
		options.OnBackClicked();
		// No Ads is shown by hand so that the config can be seen hiding it again.
		header.buttonNoAds.gameObject.SetActive(true);
		// RemoveAdsInAppDisabled hides No Ads and the restore panel. The next call replaces the
		// file, and InAppsDisabled alone also hides the restore panel.
		Config("<key>Pricing</key><dict><key>RemoveAdsInAppDisabled</key><true/></dict>");
		Assert.False(header.buttonNoAds.gameObject.activeSelf, Log);
		header.OnMenuOptions();
		Assert.False(options.panelRestorePurchases.gameObject.activeSelf);
		options.OnBackClicked();
		Config("<key>Pricing</key><dict><key>InAppsDisabled</key><true/></dict>");
		header.OnMenuOptions();
		Assert.False(options.panelRestorePurchases.gameObject.activeSelf);

		header.buttonNoAds.gameObject.SetActive(true);
		// With the next purchase succeeding, No Ads turns ads off for good and hides its own
		// button.
		GoogleIAB.LetNextPurchaseSucceedForTest();
		header.OnNoAdsClicked();
		Assert.True(GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently);
		Assert.False(header.buttonNoAds.gameObject.activeSelf);
		header.OnGameCenterClicked();
		Assert.Contains("GameEngineGameCenter: show leaderboards", Log);
	}

	T ModeButton<T>(Menu modes, GameModeDefinition mode) where T : MenuButtonGameMode
	{
		GameObject button = Child(modes.gameObject, mode.name);
		button.AddComponent<Button>();
		// The field is looked up as a public field of T and set after AddComponent. The button
		// object is named after the mode.
		FieldInfo field = typeof(T).GetField("gameModeDefinition");
		T modeButton = button.AddComponent<T>();
		field.SetValue(modeButton, mode);
		return modeButton;
	}

	[Fact]
	public void ModeButtonsStoreTheirModeSwitchMusicAskForAnInterstitialAndShowTheirMenu()
	{
		Scene();
		Menu main = Add<Menu>(root, "MenuMain");
		MenuGameMode modes = Add<MenuGameMode>(root, "MenuGameMode", false);
		modes.menuMain = main;
		modes.audioClipStandard = Asset<AudioClip>("Standard");
		GameModeDefinition quickMode = profile.gameModeDefinitions[1], seasonMode = profile.gameModeDefinitions[4];
		MenuButtonGameModeQuickGame quick = ModeButton<MenuButtonGameModeQuickGame>(modes, quickMode);
		quick.menuGameMode = Add<Menu>(root, "MenuGameSettings", false);
		quick.audioClipBackgroundMusic = Asset<AudioClip>("Match");
		MenuButtonGameModeSeason season = ModeButton<MenuButtonGameModeSeason>(modes, seasonMode);
		season.menuGameModeSeason = Add<MenuGameModeSeason>(root, "MenuGameModeSeason", false);
		Open(main);
		// Set after Open, so only the showing of the mode menu clears it.
		profile.returnToMenuAfterGame = "MenuSeason";
		manager.ShowMenu(modes);
		Frames(1);
		Assert.Null(profile.returnToMenuAfterGame);
		Assert.True(audio.audioSourceBackground.clip == modes.audioClipStandard && audio.audioSourceBackground.isPlaying);

		// The quick-game button asks for one interstitial, stores its mode and switches the music
		// to its own clip. It then shows its menu with modes recorded as previous.
		Click(quick.GetComponent<Button>());
		Assert.Equal(1, Count(Log, "show interstitial"));
		Assert.Same(quickMode, profile.selectedGameModeDefinition);
		Assert.Same(quick.audioClipBackgroundMusic, audio.audioSourceBackground.clip);
		Assert.True(manager.CurrentMenu == quick.menuGameMode && quick.menuGameMode.previousMenu == modes);

		// BackMenu returns to modes, so the season button is clicked from the same menu.
		manager.BackMenu();
		Click(season.GetComponent<Button>());
		Assert.Equal(2, Count(Log, "show interstitial"));
		Assert.Same(seasonMode, profile.selectedGameModeDefinition);
		Assert.Same(season.menuGameModeSeason, manager.CurrentMenu);
	}

	[Fact]
	public void GameModeMenuRestartsMusicOnlyForAnotherClipAndSeasonButtonsAdvertiseOnlyForTheirTitles()
	{
		Scene();
		Menu main = Add<Menu>(root, "MenuMain");
		MenuGameMode modes = Add<MenuGameMode>(root, "MenuGameMode");
		modes.menuMain = main;
		modes.audioClipStandard = Asset<AudioClip>("Standard");
		MenuButtonGameModeSeason party = ModeButton<MenuButtonGameModeSeason>(modes, profile.gameModeDefinitions[5]);
		party.menuGameModeSeason = Add<MenuGameModeSeason>(root, "MenuGameModeSeason", false);
		Open(modes);
		// The music is stopped by hand. Showing modes again with the same standard clip leaves it
		// stopped, so playback restarts only for a different clip.
		audio.audioSourceBackground.Stop();
		modes.OnBackClicked();
		Assert.Same(main, manager.CurrentMenu);
		manager.ShowMenu(modes);
		Assert.False(audio.audioSourceBackground.isPlaying);

		// This season button shows its menu without asking for an interstitial.
		Click(party.GetComponent<Button>());
		Assert.Equal(0, Count(Log, "show interstitial"));
		Assert.Same(party.menuGameModeSeason, manager.CurrentMenu);
	}

	GameEngineAnimatedCharacter Figure(GameObject preview)
	{
		GameEngineAnimatedCharacter figure = Add<GameEngineAnimatedCharacter>(preview, "Figure");
		figure.meshRenderer = figure.gameObject.AddComponent<SkinnedMeshRenderer>();
		// Index 1 is the Shirt material, which Shirt reads back.
		figure.meshRenderer.sharedMaterials = new[] { "Pants", "Shirt", "Socks" }.Select(n => Asset<Material>(n)).ToArray();
		return figure;
	}

	Camera PreviewCamera(MenuGameSettings settings, string name)
	{
		Camera camera = Add<Camera>(settings.gameObject, name);
		// Each camera gets its own texture, 256 by 256 with a 24-bit depth buffer. The settings
		// menu shows these in its raw images and releases them when it is left.
		camera.targetTexture = new RenderTexture(256, 256, 24);
		return camera;
	}

	static Color Shirt(GameEngineAnimatedCharacter figure)
	{
		return figure.meshRenderer.materials[1].color;
	}

	MenuGameSettings Settings(string mode, int team1, int team2)
	{
		Scene();
		MenuGameSettings s = Wire(Add<MenuGameSettings>(root, "MenuGameSettings", false));
		s.colorActiveSettingsButton = Color.green;
		s.colorInactiveSettingsButton = Color.black;
		s.animatedCharacterLeft = Figure(s.characterPreviewLeft);
		s.animatedCharacterRight = Figure(s.characterPreviewRight);
		s.animatedCharacterLeftGirl = Figure(s.characterPreviewLeftGirl);
		s.animatedCharacterRightGirl = Figure(s.characterPreviewRightGirl);
		s.cameraCharacterPreviewLeft = PreviewCamera(s, "CameraLeft");
		s.cameraCharacterPreviewRight = PreviewCamera(s, "CameraRight");
		s.cameraCharacterPreviewLeftGirl = PreviewCamera(s, "CameraLeftGirl");
		s.cameraCharacterPreviewRightGirl = PreviewCamera(s, "CameraRightGirl");
		s.changeColorLeft = Add<ChangeCharacterColor>(s.gameObject, "ColorLeft");
		s.changeColorRight = Add<ChangeCharacterColor>(s.gameObject, "ColorRight");
		s.menuGameModePartyMode = Add<Menu>(root, "MenuGameModePartyMode", false);
		s.menuSelectSide = Add<Menu>(root, "MenuSelectSide", false);
		// Picks the first mode definition whose name contains the given text; team1 and team2 are
		// team unique ids.
		profile.selectedGameModeDefinition = profile.gameModeDefinitions.Find(m => m.name.Contains(mode));
		profile.selectedTeam1 = profile.GetTeamByUniqueId(team1);
		profile.selectedTeam2 = profile.GetTeamByUniqueId(team2);
		// A plain menu named MenuGameMode is the initial one, so showing the settings records it
		// as previous.
		Open(Add<Menu>(root, "MenuGameMode"));
		return s;
	}

	Camera[] Cameras(MenuGameSettings s)
	{
		return new[] { s.cameraCharacterPreviewLeft, s.cameraCharacterPreviewRight, s.cameraCharacterPreviewLeftGirl, s.cameraCharacterPreviewRightGirl };
	}

	[Fact]
	public void MatchSettingsLightTheStoredOptionsPreviewTheKitsAndStartTheGame()
	{
		MenuGameSettings s = Settings("QuickGame", 1, 12);
		profile.level = 3;
		profile.time = 2;
		profile.autoRun = true;
		profile.teamColors = new[] { 2, 1 };
		// The options are saved for the current mode and then level and time are zeroed. The lit
		// images must therefore come from storage, not from the live fields.
		profile.SaveGameOptionsForCurrentGameMode();
		profile.level = profile.time = 0;
		manager.ShowMenu(s);
		Assert.True(s.imagePro.color == Color.green && s.imageEasy.color == Color.black);
		Assert.True(s.imageMatchTime8.color == Color.green && s.imageAutomatic.color == Color.green && s.imageManual.color == Color.black);
		// The two-minute choice is hidden outside party mode.
		Assert.False(s.imageMatchTime2.gameObject.activeSelf);

		s.OnDifficultyChanged(0);
		s.OnRunningChanged(false);
		// Index 1 lights the six-minute image, and once the game starts it is stored as time 1.
		s.OnMatchTimeChanged(1);
		Assert.True(s.imageEasy.color == Color.green && s.imagePro.color == Color.black && s.imageManual.color == Color.green && s.imageMatchTime6.color == Color.green);

		// With these two teams the left side previews the regular figure and the right side the
		// girl figure. The right raw image shows the right-girl camera's texture.
		Assert.True(s.characterPreviewLeft.activeSelf && !s.characterPreviewLeftGirl.activeSelf);
		Assert.True(s.characterPreviewRightGirl.activeSelf && !s.characterPreviewRight.activeSelf);
		Assert.Same(s.cameraCharacterPreviewRightGirl.targetTexture, s.rawImageCharacterPreviewRight.texture);
		Assert.Equal(profile.selectedTeam1.colPants1, Shirt(s.animatedCharacterLeft));
		Assert.Equal(profile.selectedTeam2.colShirt2, Shirt(s.animatedCharacterRightGirl));
		RenderTexture[] textures = Cameras(s).Select(c => c.targetTexture).ToArray();
		Assert.All(textures, t => Assert.True(t.IsCreated()));

		// Next releases every preview texture and detaches it from its camera. It sets one player
		// on Team1, saves the changed options and requests the game.
		s.OnNextClicked();
		Assert.All(textures, t => Assert.False(t.IsCreated()));
		Assert.All(Cameras(s), c => Assert.Null(c.targetTexture));
		Assert.True(profile.players == 1 && profile.playersTeam[0] == Game.Team.Team1 && !s.gameObject.activeSelf);
		Assert.True(GameLoadAsked());
		profile.LoadGameOptionsForCurrentGameMode();
		Assert.True(profile.level == 0 && profile.time == 1 && !profile.autoRun);
	}

	[Fact]
	public void MatchSettingsOfferTwoMinutesInPartyModeMoveAClashingKitAndPickTheNextMenu()
	{
		MenuGameSettings s = Settings("PartyMode", 3, 3);
		manager.ShowMenu(s);
		// Party mode shows the two-minute choice already lit, and Next goes to the party-mode
		// menu.
		Assert.True(s.imageMatchTime2.gameObject.activeSelf && s.imageMatchTime2.color == Color.green);
		Assert.Equal(new[] { 0, 1 }, profile.teamColors);
		s.OnNextClicked();
		Assert.Same(s.menuGameModePartyMode, manager.CurrentMenu);

		GameEnginePropertyList stored = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		// Equal stored colours clash and the right side is moved. A stored 1 and 1 becomes 1 and
		// 0, and a stored 0 and 0 gives the right side 1.
		stored.setInt("QuickGame.TeamColor1", 1);
		stored.setInt("QuickGame.TeamColor2", 1);
		profile.selectedGameModeDefinition = profile.gameModeDefinitions[1];
		// With two joysticks, Next leads to side selection instead of starting the game.
		ReInput.controllers.joystickCount = 2;
		manager.ShowMenu(s);
		Assert.False(s.imageMatchTime2.gameObject.activeSelf);
		Assert.Equal(new[] { 1, 0 }, new[] { s.changeColorLeft.colorIndex, s.changeColorRight.colorIndex });
		Assert.Equal(profile.selectedTeam1.colShirt2, Shirt(s.animatedCharacterLeft));
		Assert.Equal(profile.selectedTeam1.colShirt1, Shirt(s.animatedCharacterRight));
		RenderTexture texture = s.cameraCharacterPreviewLeft.targetTexture;
		// Leaving through BackMenu also releases the preview texture.
		manager.BackMenu();
		Assert.False(texture.IsCreated());

		stored.setInt("QuickGame.TeamColor1", 0);
		stored.setInt("QuickGame.TeamColor2", 0);
		manager.ShowMenu(s);
		Assert.Equal(1, s.changeColorRight.colorIndex);
		s.OnNextClicked();
		Assert.Same(s.menuSelectSide, manager.CurrentMenu);
	}

	[Fact]
	public void SideSelectionWaitsForEveryControllerAndASideThenSetsThePlayersAndStarts()
	{
		Scene();
		MenuSelectSide side = Wire(Add<MenuSelectSide>(root, "MenuSelectSide", false));
		side.gameObject.AddComponent<CanvasGroup>();
		side.players = new[] { 0, 1 }.Select(i => Add<PlayerControllerSelect>(side.gameObject, "Player" + i)).ToArray();
		side.players[1].playerIndex = 1;
		side.buttonNext.onClick.AddPersistentListener(side, "OnNextClicked");
		profile.selectedTeam1 = profile.teamDefinitions[0];
		profile.selectedTeam2 = profile.teamDefinitions[1];
		// With two joysticks counted, Next stays off and the waiting label shows until both
		// players have a side.
		ReInput.controllers.joystickCount = 2;
		Open(Add<Menu>(root, "MenuGameSettings"));
		manager.ShowMenu(side);
		Frames(2);
		Assert.True(!side.buttonNext.interactable && side.labelWaiting.gameObject.activeSelf);

		// Player 0 picks left while only one joystick is counted, and Next stays off.
		ReInput.controllers.joystickCount = 1;
		ReInput.players.GetPlayer(0).SetAxis("Move Horizontal", -1f);
		Frames(2);
		Assert.False(side.buttonNext.interactable);

		// Once both joysticks are counted and player 1 moves right, every player has a side and
		// Next turns on.
		ReInput.controllers.joystickCount = 2;
		ReInput.players.GetPlayer(1).SetAxis("Move Horizontal", 1f);
		Frames(2);
		Assert.True(side.buttonNext.interactable && !side.labelWaiting.gameObject.activeSelf && side.GetComponent<CanvasGroup>().interactable);

		Click(side.buttonNext);
		// Next sets two players, player 0 on Team1 and player 1 on Team2, and requests the game.
		Assert.Equal(2, profile.players);
		Assert.Equal(new[] { Game.Team.Team1, Game.Team.Team2 }, profile.playersTeam.Take(2));
		Assert.True(GameLoadAsked());
	}
}
