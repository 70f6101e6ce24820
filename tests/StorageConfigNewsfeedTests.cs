/*
 * Covers the saved game-data file, the app config download, the loading screen that waits for it,
 * and the newsfeed overlay the config drives. Url writes text into dataPath and returns a file
 * URL, so every download reads a local file. Plist, Pricing and NewsfeedConfig build the
 * property-list XML that is served. Download points the config at that file, asks for a download
 * and pumps frames through WaitForDownload until it ends. StandIn.Reset brings the singletons up
 * again from the saved file, which is how the facts check what lasts from one run to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Prime31;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class StorageConfigNewsfeedTests : TestWorld
{
	/// <summary>
	/// Counts loads of the Menu scene registered in LoadLoadingScene.
	/// </summary>
	int menuLoads;

	static GameEngineAppConfig Config { get { return GameEngineSingleton<GameEngineAppConfig>.Instance; } }
	static GameEngineStorage Storage { get { return GameEngineSingleton<GameEngineStorage>.Instance; } }
	static GameEngineNewsfeed Newsfeed { get { return GameEngineSingleton<GameEngineNewsfeed>.Instance; } }

	string Url(string name, string text)
	{
		File.WriteAllText(Path.Combine(dataPath, name), text);
		return "file://" + Path.Combine(dataPath, name);
	}

	static string Plist(string dict) { return "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict>" + dict + "</dict></plist>"; }

	/// <summary>
	/// AppIsFreeOnAppStore decides whether the first install is marked FREE or PAID.
	/// </summary>
	static string Pricing(bool free) { return "<key>Pricing</key><dict><key>AppIsFreeOnAppStore</key><" + (free ? "true" : "false") + "/></dict>"; }

	// Ticks until the app config download in flight has ended (at boot, the placeholder https bucket fails).
	static void WaitForDownload()
	{
		// At most 2000 rounds of one frame plus a 10 ms sleep, after which the download must have
		// ended.
		for (int i = 0; Config.isDownloading && i < 2000; i++)
		{
			Frames(1);
			Thread.Sleep(10);
		}
		Assert.False(Config.isDownloading);
	}

	static GameEngineAppConfig Boot()
	{
		GameEngineSingleton<GameEngine>.Initialize();
		WaitForDownload();
		return Config;
	}

	void Download(string dict)
	{
		Config.appConfigFile = Url("appconfig.plist", Plist(dict));
		Config.CheckForDownload("Test");
		WaitForDownload();
	}

	string Png(string name)
	{
		Texture2D texture = new Texture2D(8, 4);
		texture.SetPixels(Enumerable.Repeat(Color.red, 32).ToArray());
		File.WriteAllBytes(Path.Combine(dataPath, name), texture.EncodeToPNG());
		return Path.Combine(dataPath, name);
	}

	/// <summary>
	/// Intervals are 600 s for free installs, 3600 s for paid ones and 7200 s without ads. The
	/// close button waits 2000 ms and fades in over 1000 ms. The one feed's analytics link points
	/// to a local click.txt, so fetching it can be seen on disk.
	/// </summary>
	string NewsfeedConfig(string show, string hide, string closeSide, int paceMinutes, string imageUrl, string portraitName)
	{
		return Pricing(true) + "<key>Newsfeed</key><dict><key>Enabled</key><true/><key>ShowLocations</key><string>" + show
			+ "</string><key>HideLocations</key><string>" + hide + "</string><key>ShowEverySeconds</key><integer>600</integer>"
			+ "<key>ShowEverySecondsPaid</key><integer>3600</integer><key>ShowEverySecondsNoAds</key><integer>7200</integer>"
			+ "<key>CloseButtonPosition</key><string>" + closeSide + "</string><key>CloseButtonDelay</key><integer>2000</integer>"
			+ "<key>CloseButtonFade</key><integer>1000</integer><key>Pacing</key><dict><key>FirstNewsfeedAfterMinutes</key><integer>"
			+ paceMinutes + "</integer></dict><key>Feeds</key><array><dict><key>Enabled</key><true/><key>Name</key><string>Spring</string>"
			+ "<key>Link</key><string>https://example.org/spring-cup</string><key>LinkAnalytics</key><string>" + Url("click.txt", "tap")
			+ "</string><key>ImageURLLandscape</key><string>" + imageUrl + "</string><key>ImageLocalFileNameLandscape</key><string>banner.png</string>"
			+ "<key>ImageURLPortrait</key><string>" + imageUrl + "</string><key>ImageLocalFileNamePortrait</key><string>" + portraitName
			+ "</string></dict></array></dict>";
	}

	/// <summary>
	/// A click is sent straight to the button with a pointer event that has no event system.
	/// </summary>
	static void Click(Button button) { button.OnPointerClick(new PointerEventData(null)); }

	MenuLoading LoadLoadingScene()
	{
		MenuLoading loading = null;
		StandIn.RegisterScene("Menu", () => menuLoads++);
		StandIn.RegisterScene("Loading", () =>
		{
			// As example/Program.cs builds it.
			GameObject root = new GameObject("Canvas");
			// The canvas stays inactive until the manager's initial menu is set, so the manager
			// starts on the loading menu.
			root.SetActive(false);
			GameObject managerObject = Child(root, "MenuManager");
			managerObject.AddComponent<AudioSource>();
			MenuManager menuManager = managerObject.AddComponent<MenuManager>();
			loading = Child(root, "MenuLoading").AddComponent<MenuLoading>();
			loading.labelText = Child(loading.gameObject, "Label").AddComponent<Text>();
			menuManager.intialMenu = loading;
			root.SetActive(true);
		});
		StandIn.LoadScene("Loading");
		return loading;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	[Fact]
	public void GameDataIsKeptAcrossRunsEncryptedWithPlayTimeSavedOnPauseAndQuit()
	{
		string file = Path.Combine(dataPath, "gameData.plist");
		File.WriteAllText(file + ".tmp", "left over from a failed write");
		GameEngineStorage storage = Storage;
		Assert.Equal(1, storage.plist.getInt("StartCount", 0));
		Assert.Equal("1.0", storage.plist.getString("LastPlayedVersion", null));
		// Loading deletes the leftover .tmp file, and the saved file does not contain the key
		// names in plain text.
		Assert.False(File.Exists(file + ".tmp"));
		Assert.DoesNotContain("LastPlayedVersion", File.ReadAllText(file));
		DateTime installDate = storage.installDate;

		storage.startDate = DateTime.Now.AddSeconds(-50);
		storage.lastPlayedSeconds = 100;
		// Pausing adds the 50 s since startDate: 100 + 50 = 150.
		StandIn.Pause(true);
		storage.startDate = storage.startDate.AddSeconds(-1000);	// a while in the background
		// Time spent paused is not counted, since the 1000 s moved into startDate while paused
		// does not appear in the later total.
		StandIn.Pause(false);
		StandIn.Pause(true);
		StandIn.Reset();
		storage = Storage;
		Assert.Equal(2, storage.plist.getInt("StartCount", 0));
		// After the second pause and the reload, the total is still about 150, within 150 to 180.
		Assert.InRange(storage.lastPlayedSeconds, 150, 180);

		storage.startDate = DateTime.Now.AddSeconds(-50);
		storage.lastPlayedSeconds = 1000;
		// Quitting saves play time the same way: 1000 + 50 gives 1050 to 1080 after the reload.
		Application.Quit();
		Frames(1);
		StandIn.Reset();
		storage = Storage;
		Assert.Equal(3, storage.plist.getInt("StartCount", 0));
		Assert.InRange(storage.lastPlayedSeconds, 1050, 1080);
		Assert.Equal(installDate, storage.installDate, TimeSpan.FromSeconds(1));
	}

	[Fact]
	public void NewGameVersionCountsAsUpgradeKeepsInstallDateAndResetsRatingPrompt()
	{
		DateTime longAgo = DateTime.Now.AddDays(-30);
		Storage.plist.setDate("InstallDate", longAgo);
		Storage.plist.setDate("InstallVersionDate", longAgo);
		Storage.Save();
		EtceteraAndroid.launchesUntilPrompt = 2;
		// With the version unchanged, a reload keeps the install version date and the rating
		// prompt count.
		StandIn.Reset();
		Assert.Equal(longAgo, Storage.installVersionDate, TimeSpan.FromSeconds(1));
		Assert.Equal(2, EtceteraAndroid.launchesUntilPrompt);

		Storage.plist.setString("LastPlayedVersion", "0.9");
		Storage.Save();
		StandIn.Reset();
		Assert.Equal("1.0", Storage.plist.getString("LastPlayedVersion", null));
		Assert.Contains("Version upgrade from 0.9 to 1.0", Log);
		// An older LastPlayedVersion is logged as an upgrade. The prompt count is reset to 0 and
		// the install version date moves to now, but the install date stays.
		Assert.Equal(0, EtceteraAndroid.launchesUntilPrompt);
		Assert.Equal(longAgo, Storage.installDate, TimeSpan.FromSeconds(1));
		Assert.Equal(DateTime.Now, Storage.installVersionDate, TimeSpan.FromMinutes(1));
	}

	[Fact]
	public void GameDataFileThatDoesNotDecryptIsReadAsEmpty()
	{
		// The file holds a plain property list that does not decrypt, so it is read as empty and
		// StartCount starts again at 1.
		File.WriteAllText(Path.Combine(dataPath, "gameData.plist"), Plist("<key>StartCount</key><integer>41</integer>"));
		Assert.Equal(1, Storage.plist.getInt("StartCount", 0));
		Assert.Contains("GameEnginePropertyList: Failed to read", Log);
		StandIn.Reset();
		// The next run counts 2, so the file was written again in the form the storage can read.
		Assert.Equal(2, Storage.plist.getInt("StartCount", 0));
	}

	[Fact]
	public void AppConfigDownloadReplacesConfigMarksInstallAndTellsListeners()
	{
		GameEngineAppConfig config = Boot();
		Assert.StartsWith("https://PLACEHOLDER_BUCKET.s3.amazonaws.com/appconfig_v1.android.plist?nocache=", config.appConfigFile);
		double stamp = double.Parse(config.appConfigFile.Split('=')[1]);
		// The nocache value is the Unix time in seconds, checked to within 60 s of now.
		Assert.Equal((DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds, stamp, 60.0);

		int told = 0, toldLate = 0;
		GameEngineAppConfig.appConfigDownloadedEvent += () => told++;
		GameEnginePropertyList before = config.appConfig;
		Download(Pricing(true) + "<key>Greeting</key><string>hello</string>");
		// A download replaces the whole config object rather than merging into it.
		Assert.NotSame(before, config.appConfig);
		Assert.Equal("hello", config.appConfig.getString("Greeting", null));
		Assert.Equal(1, told);
		Assert.Equal(GameEngineStorage.InstallType.FREE, Storage.appFirstInstallType);
		Assert.Equal("FREE", Storage.plist.getString("InstallType", null));
		GameEngineAppConfig.appConfigDownloadedEvent += () => toldLate++;
		// A listener that subscribes after a download has finished is called at once.
		Assert.Equal(1, toldLate);
	}

	[Fact]
	public void AppConfigIsCheckedOnResumeButDownloadedOnlyAnHourAfterTheLastOne()
	{
		GameEngineAppConfig config = Boot();
		Download(Pricing(true) + "<key>Greeting</key><string>hello</string>");
		config.appConfigFile = Url("appconfig.plist", Plist(Pricing(false) + "<key>Round</key><integer>2</integer>"));
		StandIn.Pause(false);
		WaitForDownload();
		// Resuming checks for a download, but within an hour of the last one it only logs and
		// keeps the config.
		Assert.Contains("don't downloaded appconfig, too early", Log);
		Assert.Equal("hello", config.appConfig.getString("Greeting", null));

		Storage.plist.setDate("AppConfigLastDownloadDate", DateTime.Now.AddMinutes(-61));
		StandIn.Pause(true);
		WaitForDownload();
		// Pausing does not download, even once the hour has passed.
		Assert.Equal("hello", config.appConfig.getString("Greeting", null));
		StandIn.Pause(false);
		WaitForDownload();
		Assert.Contains("event 'Appconfig Download' {Reason=App Resume}", Log);
		// The resume download replaces the config, so the old Greeting key is gone.
		Assert.Null(config.appConfig.getString("Greeting", null));
		Assert.Equal(2, config.appConfig.getInt("Round", 0));
		// The install type stays FREE even though the new config says the app is not free; it is
		// marked only once.
		Assert.Equal("FREE", Storage.plist.getString("InstallType", null));
		Assert.Single(Regex.Matches(Log, "mark game as"));
	}

	[Fact]
	public void FailedAppConfigDownloadIsLoggedAndRetried()
	{
		GameEngineAppConfig config = Boot();
		int told = 0;
		GameEngineAppConfig.appConfigDownloadedEvent += () => told++;
		config.appConfigFile = "file://" + Path.Combine(dataPath, "missing.plist");
		int mark = Log.Length;
		config.CheckForDownload("Test");
		WaitForDownload();
		// Only the log written after mark is searched, so the failure entry must come from this
		// download.
		Assert.Contains("event 'Appconfig Failed' {Reason=Couldn't open file", Log.Substring(mark));
		Assert.False(config.hasDownloaded);
		Assert.Equal(0, told);

		Download("<key>Pricing</key><dict/>");
		Assert.True(config.hasDownloaded);
		Assert.Equal(1, told);
		// A Pricing dict without the flag marks the install PAID.
		Assert.Equal(GameEngineStorage.InstallType.PAID, Storage.appFirstInstallType);
	}

	[Fact]
	public void LoadingScreenWaitsForThePatchDownloadThenLoadsMenuWithThePatchValues()
	{
		GameEngineSingleton<GameEngineAppConfig>.Initialize();
		WaitForDownload();
		Config.appConfigFile = Url("appconfig.plist", Plist(Pricing(true)
			+ "<key>Global</key><dict><key>LatestVersion_Android</key><string>2.5</string></dict>"
			+ "<key>Unlock</key><dict><key>TeamVideos</key><integer>3</integer><key>TeamLocked</key><true/>"
			+ "<key>SeasonVideos</key><integer>4</integer></dict>"));
		Config.CheckForDownload("Test");
		MenuLoading loading = LoadLoadingScene();
		Frames(1);
		// On the first frame the loading screen shows its download text and holds back the menu.
		Assert.Equal("Downloading updates...", loading.labelText.text);
		Assert.Equal(0, menuLoads);
		Frames(2);
		Assert.Equal(1, menuLoads);
		Assert.Contains("MenuLoading: Patch downloaded", Log);

		string latest = "Global/LatestVersion_" + GameEngineSingleton<GameEngineDevice>.Instance.platformReadableName;
		// The patch key is built from the platform's readable name.
		Assert.Equal("2.5", GameEngineSingleton<GameEnginePatch>.Instance.plist.getString(latest, null));
		TeamDefinition team = Resources.Load<TeamDefinition>("Teams/Team01");
		// Values read through patchKey come from the downloaded patch: 3 team videos, the
		// quick-game lock on, and 4 season videos.
		team.requiredVideosToUnlockWhenFree.patchKey = "Unlock/TeamVideos";
		team.videoLockedForQuickGame.patchKey = "Unlock/TeamLocked";
		Assert.Equal(3, team.GetVideosToWatchLeft());
		Assert.True(team.RequiresVideoWatchToUnlock(false, true));
		SeasonDefinition season = Resources.Load<SeasonDefinition>("Seasons/SeasonCup");
		season.requiredVideosToUnlockWhenFree.patchKey = "Unlock/SeasonVideos";
		Assert.Equal(4, season.GetVideosToWatchLeft());
	}

	[Fact]
	public void LoadingScreenLoadsMenuAfterFiveSecondsOrWhenTheDownloadFails()
	{
		GameEngineSingleton<GameEngineAppConfig>.Initialize();
		WaitForDownload();
		// Marking the config as still downloading keeps the loading screen waiting.
		Config.isDownloading = true;
		LoadLoadingScene();
		Frames(295);
		Assert.Equal(0, menuLoads);
		Frames(10);
		// Nothing loads in the first 295 frames, and by frame 305 the menu is in with a timeout
		// logged.
		Assert.Equal(1, menuLoads);
		Assert.Contains("MenuLoading: Download Patch timed out", Log);

		Config.isDownloading = false;
		Config.appConfigFile = "file://" + Path.Combine(dataPath, "missing.plist");
		Config.CheckForDownload("Test");
		LoadLoadingScene();
		// A failed download loads the menu within three frames.
		Frames(3);
		Assert.Equal(2, menuLoads);
		Assert.Contains("MenuLoading: Patch failed to download", Log);
	}

	[Fact]
	public void NewsfeedSavesItsImageShowsTheOverlayForAShowLocationAndClosesItOnlyAfterTheDelay()
	{
		Boot();
		Download(NewsfeedConfig("MenuMain, MenuOptions", "Game", "Right", 0, "file://" + Png("source.png"), "portrait.png"));
		Frames(1);
		string saved = Path.Combine(dataPath, "Newsfeed", "banner.png");
		Texture2D image = new Texture2D(2, 2);
		Assert.True(image.LoadImage(File.ReadAllBytes(saved)));
		// The 8×4 source image is stored at 1024×1024.
		Assert.Equal(new[] { 1024, 1024 }, new[] { image.width, image.height });

		GameEngine engine = GameEngineSingleton<GameEngine>.Instance;
		// Shop is not in the show list, so nothing appears there, while MenuOptions shows the
		// overlay.
		engine.location = "Shop";
		Assert.False(Newsfeed.isShowing);
		engine.location = "MenuOptions";
		Assert.True(Newsfeed.isShowing);
		GameEngineNewsfeedMenu overlay = UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>();
		Frames(1);
		// Close side Right in landscape picks the right landscape close button.
		Assert.Same(overlay.buttonCloseButtonRightLandscape, overlay.buttonCloseButton);
		Click(overlay.buttonCloseButton);
		Frames(100);
		Assert.True(overlay != null);
		// A click during the 2000 ms delay does nothing: the overlay stays and the button is still
		// invisible.
		Assert.Equal(0f, overlay.canvasGroupCloseButton.alpha);
		Frames(50);
		// The button then fades in over the next frames and reaches full alpha.
		Assert.InRange(overlay.canvasGroupCloseButton.alpha, 0.1f, 0.9f);
		Frames(40);
		Assert.Equal(1f, overlay.canvasGroupCloseButton.alpha);

		string click = Path.Combine(dataPath, "click.txt");
		File.SetLastAccessTime(click, new DateTime(2001, 1, 1));
		Click(overlay.newsFeedImage.GetComponent<Button>());
		// Tapping the image fetches the analytics file, which updates its access time, and opens
		// the feed link.
		Assert.True(File.GetLastAccessTime(click).Year > 2001, "the analytics URL was not fetched");
		Assert.Contains("Application.OpenURL: https://example.org/spring-cup", Log);

		DateTime closed = DateTime.Now;
		Click(overlay.buttonCloseButton);
		Frames(31);
		Assert.True(overlay == null);
		Assert.False(Newsfeed.isShowing);
		// Closing sets the next show date to the close time plus the free interval of 600 s, so
		// MenuMain does not show it again.
		Assert.Equal(closed.AddSeconds(600), Storage.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue), TimeSpan.FromSeconds(2));
		engine.location = "MenuMain";
		Assert.False(Newsfeed.isShowing);

		Assert.Contains("GameEngineAppConfig: appconfig file downloaded successfully", Log);
		Assert.Contains("GameEngineStorage: mark game as FREE install", Log);
		Assert.Contains("GameEngineNewsfeed: Saving downloaded image banner.png to " + saved, Log);
		Assert.Contains("event 'Newsfeed Show' {Campagin=Spring}", Log);
	}

	[Fact]
	public void NewsfeedUsesCachedImageIgnoresPathsOutOfItsFolderAndWaitsForPacingOrientationAndLocation()
	{
		Boot();
		Directory.CreateDirectory(Path.Combine(dataPath, "Newsfeed"));
		Png(Path.Combine("Newsfeed", "banner.png"));
		// A cached banner.png is already in the Newsfeed folder, and the portrait name points
		// outside it.
		Download(NewsfeedConfig("All", "Game, Shop", "Left", 30, "file://" + Png("source.png"), "../escape.png"));
		Frames(2);
		Assert.Contains("Loading cached landscape image", Log);
		Assert.Contains("Ignoring image file name outside the Newsfeed folder ../escape.png", Log);
		Assert.DoesNotContain("Downloading landscape newsfeed image", Log);
		// The cached landscape image is loaded instead of downloaded, and the outside name is
		// ignored and never written.
		Assert.False(File.Exists(Path.Combine(dataPath, "escape.png")));

		Newsfeed.OnShowNewsfeed("Options");
		// With 30 minutes of pacing after install, nothing is shown until the install date is
		// moved 31 minutes back.
		Assert.False(Newsfeed.isShowing);
		Storage.installDate = DateTime.Now.AddMinutes(-31);
		Screen.orientation = ScreenOrientation.Portrait;
		Newsfeed.OnShowNewsfeed("Options");
		// Portrait orientation alone is enough to stop the overlay.
		Assert.False(Newsfeed.isShowing);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Newsfeed.OnShowNewsfeed("Shop");
		// Shop is in HideLocations, which wins over a show list of All.
		Assert.False(Newsfeed.isShowing);
		Newsfeed.OnShowNewsfeed("Options");
		Assert.True(Newsfeed.isShowing);
		GameEngineNewsfeedMenu overlay = UnityEngine.Object.FindObjectOfType<GameEngineNewsfeedMenu>();
		// Close side Left picks the left landscape close button.
		Assert.Same(overlay.buttonCloseButtonLeftLandscape, overlay.buttonCloseButton);
	}

	[Fact]
	public void NextNewsfeedDateFollowsRemovedAdsAndPaidInstall()
	{
		Boot();
		Download(NewsfeedConfig("MenuMain", "", "Left", 0, "file://" + Png("source.png"), "portrait.png"));
		DateTime now = DateTime.Now;
		GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently = true;
		// Permanently disabling ads sets the next show date to now plus 7200 s.
		Assert.Equal(now.AddSeconds(7200), Storage.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue), TimeSpan.FromSeconds(2));
		Storage.appFirstInstallType = GameEngineStorage.InstallType.PAID;
		Newsfeed.OnCloseNewsfeed();
		// With a paid install and ads still disabled, closing uses the paid interval of 3600 s.
		Assert.Equal(now.AddSeconds(3600), Storage.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue), TimeSpan.FromSeconds(2));
	}
}
