/*
 * Drives the main menu screen. On Awake it initializes engine singletons, starts background music
 * and hides buttons that the build configuration or device does not support. Each time the menu is
 * shown it refreshes the sound icon and, if the player profile names a menu to return to after a
 * game, jumps straight to that menu. Once opened, it compares the build version with the latest
 * version from patch data and may push an update dialog. Button handlers toggle audio, show ads
 * and the game mode menu, start a demo match, or push a quit confirmation through the shared
 * MenuManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG;
using System.Linq;
using System.Text;

[RequireComponent(typeof(AudioSource))]
public class MenuMain: Menu
{
    /// <summary>
    /// Template cloned for both the update dialog and the quit dialog; each use instantiates a new
    /// copy.
    /// </summary>
    public Dialog prefabDialog;
    public Image imageSoundOn;
    public Image imageSoundOff;
	public GameEngineMoreGamesMenu menuMoreGames;
	public MenuGameMode menuGameMode;
    /// <summary>
    /// Looked up by GameObject name in Awake rather than assigned in the inspector.
    /// </summary>
    private MenuManager				menuManager;
    public Background               background;
    /// <summary>
    /// Candidate menus for the post-game return, matched by GameObject name against the profile's
    /// returnToMenuAfterGame.
    /// </summary>
    public Menu[]                   backToMenus;
    public Button buttonPlay;
    public Button buttonMoreGames;
    public Button buttonAudio;

    /// <summary>
    /// True only while the quit confirmation is on screen; OnAskQuit sets it and either of the
    /// dialog's buttons clears it.
    /// </summary>
    [HideInInspector]public bool    quitDialogOpen;


    public override void Awake()
    {
        Debug.Log ("+++ menuMain awake"); 
        // The engine and patch singletons are initialized before base.Awake and before any
        // Instance access below.
        GameEngineSingleton<GameEngine>.Initialize ();
        GameEngineSingleton<GameEnginePatch>.Initialize ();
		base.Awake();
        
            // GameObject.Find returns null when no object has that name, so a scene without a
            // MenuManager fails here.
            menuManager                     = GameObject.Find("MenuManager").GetComponent<MenuManager>();

        GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
        GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1.0f;

        // backgroundMain is the main menu's backdrop; the other background is shown whenever
        // another menu takes over, as in OnMenuClosed and the return path of OnMenuShow.
        background.backgroundMain.gameObject.SetActive                          (true);
        background.background.gameObject.SetActive                              (false);

        // The More Games button is hidden when the build does not support it or when running on
        // Android TV; the audio button is hidden when the build has no audio setting.
        if      (!GameEngine.buildConfiguration.moreGamesSupported || GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV())     buttonMoreGames.gameObject.SetActive              (false);
        if      (!GameEngine.buildConfiguration.audioSettingSupported)                                                                  buttonAudio.gameObject.SetActive                  (false);

        if      (Application.bundleIdentifier.Equals (Encoding.UTF8.GetString (Convert.FromBase64String (""))) == false)				    Application.Quit ();

        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null).HandleNotificationOpened(HandleNotificationOpened).EndInit();
    }

    public override void OnMenuShow()
    {
        background.backgroundMain.gameObject.SetActive                          (true);
        background.background.gameObject.SetActive                              (false);

        // The backgrounds are set before the base show so that the redirect below can override
        // them.
        base.OnMenuShow();
        UpdateOptions();

		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile> .Instance;
		// A null value also passes this test; it matches no menu name and is reset to null again.
		if (playerProfile.returnToMenuAfterGame != string.Empty)
		{
            foreach(Menu menu in backToMenus)
            {
                // On the first name match the field is cleared so the redirect happens only once,
                // the backgrounds swap, the target menu is shown, and this menu deactivates itself
                // before returning.
                if (menu.name == playerProfile.returnToMenuAfterGame)
                {
				    playerProfile.returnToMenuAfterGame = null;

                    background.backgroundMain.gameObject.SetActive                          (false);
                    background.background.gameObject.SetActive                              (true);

                    menuManager.ShowMenu(menu, true);
                    gameObject.SetActive                                        (false);
				    return;
                }
            }

            // No menu matched, so the request is dropped and the main menu stays visible.
            playerProfile.returnToMenuAfterGame = null;
		}
    }

    public override void OnMenuClosed()
    {
        base.OnMenuClosed();

        background.backgroundMain.gameObject.SetActive                          (false);
        background.background.gameObject.SetActive                              (true);
    }

    public override void OnMenuOpen()
    {
        // The location is recorded before the base open logic runs.
        GameEngineSingleton<GameEngine>.Instance.location = "MenuMain";
        base.OnMenuOpen();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();

        // The latest version is read from patch data under a per-platform key and defaults to this
        // build's own version, so missing data yields equal versions and no dialog; System.Version
        // throws if either string is not a valid version.
        System.Version currentVersion   = new System.Version(GameEngineSingleton<GameEnginePatch>.Instance.plist.getString("Global/LatestVersion_" + GameEngineSingleton<GameEngineDevice>.Instance.platformReadableName, GameEngine.buildConfiguration.gameVersion));
        System.Version thisVersion      = new System.Version(GameEngine.buildConfiguration.gameVersion);

        // CompareTo returns -1 only when this build is older, for example 1.2 against 1.3; equal
        // or newer builds show nothing.
        if      (thisVersion.CompareTo(currentVersion) == -1)
        {
            Dialog dialog       = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
            dialog.labelHeader.text         = "NEW VERSION AVAILABLE";
            dialog.labelButtonLeft.text     = "Cancel";
            dialog.labelButtonRight.text    = "Update";
            dialog.labelTitle.text          = "Please download the newest version from the store";
            dialog.labelText.text           = string.Empty;
            dialog.onRightButton            = OnDownloadNewVersion;
            // Focus starts on the Update button, so controller or remote input can confirm
            // directly.
            dialog.initialSelectedGameObject = dialog.panelButtonRight;
            menuManager.PushMenu(dialog);
        }
    }

    public void OnDownloadNewVersion()
    {
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);

		// Without a store URL, the click sound plays and nothing opens.
		string url = GameEngine.buildConfiguration.appStoreURL;
		if (url == null || url == string.Empty)
		{
			return;
		}

		// In the editor, the market scheme is rewritten to the web store prefix so the link can
		// open there.
		if (Application.isEditor == true && url.Contains ("market://"))
		{
			url = url.Replace ("market://", "https://play.google.com/store/apps/");
		}

		Application.OpenURL (GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink (url));
    }

    public void UpdateOptions()
    {
        // The two icons are always in opposite states, driven only by muteAllAudio.
        imageSoundOn .enabled = !GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
        imageSoundOff.enabled =  GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
    }

	public void OnMoreGamesClicked()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.moregames");
	}

    public void OnAudioClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        // The flag is flipped first so that both the icons and the music call below see the new
        // state.
        GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = !GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
        UpdateOptions                                           ();

        if (GameEngineSingleton<GameEngineAudio> .Instance.muteAllAudio == true)
        {
            GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
        }
        else
        {
            GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
        }
    }

    public void OnPlayClicked()
    {
        // The interstitial request comes before the click sound and the switch to the game mode
        // menu.
        GameEngineSingleton<GameEngineAds>.Instance.ShowInterstitial();

		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        menuManager.ShowMenu(menuGameMode, true);
    }

	public void LoadDemo()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);         

		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		// Find returns null when no definition name contains QuickGame.
		playerProfile.selectedGameModeDefinition = playerProfile.gameModeDefinitions.Find (x => x.name.Contains ("QuickGame"));
		// Random.Range with int arguments excludes the upper bound, so indices run from 0 to Count
		// minus 1; both teams can end up the same, and the list needs at least one entry.
		playerProfile.selectedTeam1 = playerProfile.teamDefinitions [UnityEngine.Random.Range (0, playerProfile.teamDefinitions.Count)];
		playerProfile.selectedTeam2 = playerProfile.teamDefinitions [UnityEngine.Random.Range (0, playerProfile.teamDefinitions.Count)];
		playerProfile.teamColors [0] = 0;
		playerProfile.teamColors [1] = 1;
		playerProfile.level = 2;
        // Zero players with every slot set to NotSet means no human controls a team in the demo.
        playerProfile.players                                           = 0;
        playerProfile.playersTeam[0]                                    = Game.Team.NotSet;
        playerProfile.playersTeam[1]                                    = Game.Team.NotSet;
        playerProfile.playersTeam[2]                                    = Game.Team.NotSet;
        playerProfile.playersTeam[3]                                    = Game.Team.NotSet;
		playerProfile.demo = true;
		playerProfile.autoRun = false;
        // An empty return target makes OnMenuShow skip its redirect after the demo ends.
        playerProfile.returnToMenuAfterGame                             = string.Empty;

		menuManager.StartGame (this);
	}

    public void OnBackClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
    }

    public void OnAskQuit()
    {
        Debug.Log ("+++ game quit");
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        Dialog dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
        dialog.labelTitle.text          = "Exit Stickman Soccer 2016?";
        dialog.labelText.text           = "Are you sure you want to close Stickman Soccer 2016?";
        dialog.labelButtonLeft.text     = "QUIT";
        dialog.onLeftButton             = OnQuit;
        dialog.labelButtonRight.text    = "ABORT";
        dialog.onRightButton            = OnQuitCancel;
        // Focus starts on ABORT, so a stray confirm press does not quit.
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        quitDialogOpen = true;
        menuManager.PushMenu(dialog);
    }

    public void OnQuit()
    {
        quitDialogOpen = false;
        Application.Quit(); 
    }

    public void OnQuitCancel()
    {
        quitDialogOpen                                      = false;
    }

    public static void HandleNotificationOpened(OSNotificationOpenedResult result) {
    }
}
