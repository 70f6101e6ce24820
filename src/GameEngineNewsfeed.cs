/*
 * Shows a single in-game newsfeed menu, driven by the remote app config. When the config arrives,
 * OnAppConfigDownloaded rebuilds the feed list, loads each image from the Newsfeed folder under
 * persistentDataPath or starts a download coroutine that scales the image and caches it there.
 * OnShowNewsfeed is the one gate for display: it is called after config load, on location change
 * and after each successful image download. It shows only the first feed, and only once the
 * orientation's image is loaded, pacing allows it, the persisted next-show date has passed and the
 * location lists allow it. Closing the menu, or ads being turned off permanently, persists a new
 * next-show date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Prefab]
public class GameEngineNewsfeed : GameEngineSingleton<GameEngineNewsfeed>
{
	/// <summary>
	/// Replaced on every config download and holds only feeds that are enabled and have a Link;
	/// OnShowNewsfeed only ever reads element 0.
	/// </summary>
	private ArrayList feeds;
	public GameObject gameEngineNewsFeedMenuPrefab;
	private GameEngineNewsfeedMenu gameEngineNewsFeedMenu;
	[HideInInspector]
	public bool isShowing = false;
	/// <summary>
	/// Persisted under "NewsfeedNextShownDate"; the DateTime.MinValue default lets the timer check
	/// pass at once until a date is first saved.
	/// </summary>
	private DateTime nextShowDate;
	/// <summary>
	/// Comma-separated location lists matched with GameEngineMisc.CommaSeparatedStringMatches,
	/// where an "All" entry acts for every location.
	/// </summary>
	private string showLocations;
	private string hideLocations;
	private int showEverySeconds;
	private int showEverySecondsPaid;
	private int showEverySecondsNoAds;
	public int pacingFirstInterstitialAfterMinutes = 0;
	/// <summary>
	/// These flags are shared by every feed and only stop the wrong-orientation analytics event
	/// while a download is in progress.
	/// </summary>
	public bool imageIsDownloadingPortrait = false;
	public bool imageIsDownloadingLandscape = false;

	void Awake()
	{
		// Register the event handler
		GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;
		GameEngine.locationChangedEvent += OnLocationChanged;
		GameEngineAds.OnAdStatusChanged += OnAdStatusChanged;

		// Load the next show date from our player data
		this.nextShowDate = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("NewsfeedNextShownDate", DateTime.MinValue);
	}

	public void OnLocationChanged(string location)
	{
		// Passes no location, so OnShowNewsfeed reads it from GameEngine.
		OnShowNewsfeed();
	}

	/// <summary>
	/// Re-encodes the downloaded texture as JPG if the file name contains ".jpg" and as PNG
	/// otherwise. It decodes that into a new texture, scales it to 1024x1024, encodes it again in
	/// the same format and writes it to filepath, so later launches load the cached file instead of
	/// downloading.
	/// </summary>
	public Texture2D DownloadNewsfeedImage(WWW www, string filename, string filepath)
	{
		Texture2D tex = null;

		// Scale the image
		byte[] fileData;
		if (filename.Contains(".jpg"))
		{
			fileData = www.texture.EncodeToJPG();
		}
		else
		{
			fileData = www.texture.EncodeToPNG();
		}
		// The 4x4 size is only a placeholder; LoadImage resizes the texture to the decoded image.
		tex = new Texture2D(4, 4);
		tex.LoadImage(fileData);
		GameEngineTextureScale.Bilinear(tex, 1024, 1024);
		if (filename.Contains(".jpg"))
		{
			fileData = tex.EncodeToJPG();
		}
		else
		{
			fileData = tex.EncodeToPNG();
		}

		// Save the image
		File.WriteAllBytes(filepath, fileData);
		Debug.Log("GameEngineNewsfeed: Saving downloaded image " + filename + " to " + filepath);

		// Return the texture
		return tex;
	}

	/// <summary>
	/// Started by name through StartCoroutine, so renaming this method stops the downloads without
	/// a compile error. The flag is cleared on both success and failure, and a usable texture
	/// triggers another show attempt.
	/// </summary>
	IEnumerator DownloadLandscapeNewsfeedImage(GameEngineNewsfeedFeed feed)
	{
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Fetch");
		Debug.Log("GameEngineNewsfeed: Downloading landscape newsfeed image " + feed.imageUrlLandscape);
		WWW www = new WWW(feed.imageUrlLandscape);
		yield return www;

		// Check for an error
		if (string.IsNullOrEmpty(www.error))
		{
			// Download the image
			feed.imageTextureLandscape = DownloadNewsfeedImage(www, feed.imageLocalFileNameLandscape, feed.imageLocalFilePathLandscape);
			imageIsDownloadingLandscape = false;

			// Reload the image
			if (feed.imageTextureLandscape != null)
			{
				OnShowNewsfeed();
			}
			else
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object>() { { "Reason", "Invalid Image Data" } });
			}
		}
		else
		{
			imageIsDownloadingLandscape = false;
			GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object>() { { "Reason", www.error } });
			Debug.Log("GameEngineNewsfeed: Failed to download landscape image " + www.error);
		}
	}

	/// <summary>
	/// Portrait twin of the landscape coroutine, also started by name.
	/// </summary>
	IEnumerator DownloadPortraitNewsfeedImage(GameEngineNewsfeedFeed feed)
	{
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Fetch");
		Debug.Log("GameEngineNewsfeed: Downloading portrait newsfeed image " + feed.imageUrlPortrait);
		WWW www = new WWW(feed.imageUrlPortrait);
		yield return www;

		// Check for an error
		if (string.IsNullOrEmpty(www.error))
		{
			// Download the image
			feed.imageTexturePortrait = DownloadNewsfeedImage(www, feed.imageLocalFileNamePortrait, feed.imageLocalFilePathPortrait);
			imageIsDownloadingPortrait = false;

			// Reload the image
			if (feed.imageTexturePortrait != null)
			{
				OnShowNewsfeed();
			}
			else
			{
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object>() { { "Reason", "Invalid Image Data" } });
			}
		}
		else
		{
			imageIsDownloadingPortrait = false;
			GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Failed", new Dictionary<string, object>() { { "Reason", www.error } });
			Debug.Log("GameEngineNewsfeed: Failed to download portrait image " + www.error);
		}
	}

	/// <summary>
	/// Resolves fileName inside directory and returns null if the full path falls outside it. For
	/// example, "a.png" under ".../Newsfeed" gives ".../Newsfeed/a.png", while "../a.png" resolves
	/// to the parent folder, fails the prefix check and returns null.
	/// </summary>
	private static string GetNewsfeedImagePath(string directory, string fileName)
	{
		string basePath = Path.GetFullPath(directory);
		// The trailing separator keeps a sibling folder such as ".../NewsfeedX" from passing the
		// prefix check.
		string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
		string path = Path.GetFullPath(Path.Combine(basePath, fileName));
		if (!path.StartsWith(prefix, StringComparison.Ordinal))
		{
			Debug.Log("GameEngineNewsfeed: Ignoring image file name outside the Newsfeed folder " + fileName);
			return null;
		}
		return path;
	}

	private void OnAppConfigDownloaded()
	{
		// Do nothing if the app config is not valid
		if (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig == null)
		{
			return;
		}

		// Create our feeds storage
		feeds = new ArrayList();

		// Load the newsfeed data from our app config
		GameEnginePropertyList newsfeed = (GameEnginePropertyList)GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Newsfeed");
		if (newsfeed != null)
		{
			bool enabled = newsfeed.getBool("Enabled", false);
			if (enabled)
			{
				showLocations = newsfeed.getString("ShowLocations", showLocations);
				hideLocations = newsfeed.getString("HideLocations", hideLocations);
				showEverySeconds = newsfeed.getInt("ShowEverySeconds", showEverySeconds);
				// Both intervals fall back to the base interval just read, so a config without
				// these keys uses the same interval for every kind of install.
				showEverySecondsPaid = newsfeed.getInt("ShowEverySecondsPaid", showEverySeconds);
				showEverySecondsNoAds = newsfeed.getInt("ShowEverySecondsNoAds", showEverySeconds);

				GameEnginePropertyList pacing = (GameEnginePropertyList)GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Newsfeed/Pacing");
				if (pacing != null)
				{
					pacingFirstInterstitialAfterMinutes = pacing.getInt("FirstNewsfeedAfterMinutes", 0);
				}

				ArrayList newsfeedFeeds = newsfeed.GetValueForPath("Feeds") as ArrayList;
				// Skipped feeds are disabled or have no Link and never reach the list.
				foreach (GameEnginePropertyList pl in newsfeedFeeds)
				{
					bool feedEnabled = pl.getBool("Enabled", false);
					if (!feedEnabled)
					{
						continue;
					}

					GameEngineNewsfeedFeed feed = new GameEngineNewsfeedFeed();
					feed.isEnabled = true;
					feed.name = pl.getString("Name", "Unknown");
					feed.linkUrl = pl.getString("Link", null);
					if (feed.linkUrl == null)
					{
						continue;
					}
					feed.linkAnalyticsUrl = pl.getString("LinkAnalytics", null);

					// Create the Newsfeed directory if we need it
					feed.imageLocalFileNameLandscape = pl.getString("ImageLocalFileNameLandscape", null);
					feed.imageLocalFileNamePortrait = pl.getString("ImageLocalFileNamePortrait", null);
					if (feed.imageLocalFileNameLandscape != null)
					{
						string path = Path.Combine(Application.persistentDataPath, "Newsfeed");
						Directory.CreateDirectory(path);
						// A name that escapes the folder yields a null path, which the
						// load-or-download step below treats as having no image.
						feed.imageLocalFilePathLandscape = GetNewsfeedImagePath(path, feed.imageLocalFileNameLandscape);
					}
					else
					{
						feed.imageLocalFilePathLandscape = null;
					}
					if (feed.imageLocalFileNamePortrait != null)
					{
						string path = Path.Combine(Application.persistentDataPath, "Newsfeed");
						Directory.CreateDirectory(path);
						feed.imageLocalFilePathPortrait = GetNewsfeedImagePath(path, feed.imageLocalFileNamePortrait);
					}
					else
					{
						feed.imageLocalFilePathPortrait = null;
					}

					// Get the image URLs
					feed.imageUrlLandscape = pl.getString("ImageURLLandscape", null);
					feed.imageUrlPortrait = pl.getString("ImageURLPortrait", null);

					// Add the feed
					feeds.Add(feed);

					// Load cached image or download it
					if (!string.IsNullOrEmpty(feed.imageLocalFilePathLandscape))
					{
						if (File.Exists(feed.imageLocalFilePathLandscape))
						{
							Debug.Log("GameEngineNewsfeed: Loading cached landscape image from " + feed.imageLocalFilePathLandscape);
							byte[] bytes = File.ReadAllBytes(feed.imageLocalFilePathLandscape);
							feed.imageTextureLandscape = new Texture2D(4, 4);
							feed.imageTextureLandscape.LoadImage(bytes);
							GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Cached");
						}
						else
						{
							imageIsDownloadingLandscape = true;
							// The string overload of StartCoroutine passes the feed as the
							// coroutine's single argument.
							StartCoroutine("DownloadLandscapeNewsfeedImage", feed);
						}
					}
					if (!string.IsNullOrEmpty(feed.imageLocalFilePathPortrait))
					{
						if (File.Exists(feed.imageLocalFilePathPortrait))
						{
							Debug.Log("GameEngineNewsfeed: Loading cached portrait image from " + feed.imageLocalFilePathPortrait);
							byte[] bytes = File.ReadAllBytes(feed.imageLocalFilePathPortrait);
							feed.imageTexturePortrait = new Texture2D(4, 4);
							feed.imageTexturePortrait.LoadImage(bytes);
							GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Cached");
						}
						else
						{
							imageIsDownloadingPortrait = true;
							StartCoroutine("DownloadPortraitNewsfeedImage", feed);
						}
					}
				}				
			}
		}

		// Runs even when the config has no enabled newsfeed; the list is then empty and
		// OnShowNewsfeed returns early.
		OnShowNewsfeed();
	}

	void ShowNewsfeed(GameEngineNewsfeedFeed feed)
	{
		// Opens the menu from the prefab and hands it the feed and the global menu manager;
		// isShowing stays true until OnCloseNewsfeed.
		gameEngineNewsFeedMenu = Instantiate(gameEngineNewsFeedMenuPrefab).GetComponent<GameEngineNewsfeedMenu>();
		gameEngineNewsFeedMenu.feed = feed;
		gameEngineNewsFeedMenu.menuManager = GameEngineMenuManager.globalMenuManager();
		isShowing = true;
	}

	public void OnAdStatusChanged()
	{
		// If ads were just disabled, set the next show date
		if (GameEngineAds.Instance.adsDisabledPermanently)
		{
			SetNextShowDate();
		}
	}

	/// <summary>
	/// Paid installs take precedence over the no-ads state. For example, a free install with ads on
	/// and ShowEverySeconds 3600 gets now plus one hour, which is saved so the wait survives
	/// restarts.
	/// </summary>
	public void SetNextShowDate()
	{
		if (GameEngineStorage.Instance.appFirstInstallType == GameEngineStorage.InstallType.PAID)
		{
			nextShowDate = DateTime.Now.AddSeconds(showEverySecondsPaid);
		}
		else if (GameEngineAds.Instance.adsDisabledPermanently)
		{
			nextShowDate = DateTime.Now.AddSeconds(showEverySecondsNoAds);
		}
		else
		{
			nextShowDate = DateTime.Now.AddSeconds(showEverySeconds);
		}

		// Save this next date to our player storage
		GameEngineStorage.Instance.plist.setDate("NewsfeedNextShownDate", nextShowDate);
		GameEngineStorage.Instance.Save();
	}

	public void OnCloseNewsfeed()
	{
		SetNextShowDate();
		isShowing = false;
	}

	/// <summary>
	/// Returns true until the configured minutes after install have passed. For example, with 30
	/// minutes and an install at 10:00, calls before 10:30 return true.
	/// </summary>
	public bool ShouldPace()
	{
		// Pacing
		if (pacingFirstInterstitialAfterMinutes > 0)
		{
			DateTime paceUntil = GameEngineStorage.Instance.installDate.AddMinutes(pacingFirstInterstitialAfterMinutes);
			if (DateTime.Compare(paceUntil, DateTime.Now) > 0)
			{
				Debug.Log("GameEngineNewsfeed: Pacing newsfeed, too early");
				return true;
			}
		}

		// Not paced :( so advertise!
		return false;
	}

	/// <summary>
	/// The guards run in a fixed order: location known, no menu showing, feeds present, first feed
	/// enabled, image loaded for the current orientation, pacing, then the timer and location
	/// lists.
	/// </summary>
	public void OnShowNewsfeed(string location = null)
	{
		// Use the current location if it's not passed in
		if (location == null)
		{
			location = GameEngineSingleton<GameEngine>.Instance.location;
		}

		// If that fails, we can't know where we are yet!
		if (location == null)
		{
			return;
		}

		// If we are already showing a newsfeed, don't check!
		if (isShowing)
		{
			return;
		}

		// If there's no feeds, don't check!
		if ((feeds == null) || (feeds.Count == 0))
		{
			return;
		}

		// Is this feed enabled?
		GameEngineNewsfeedFeed feed = feeds[0] as GameEngineNewsfeedFeed;
		if (!feed.isEnabled)
		{
			return;
		}

		// Make sure we have the correct image for the current orientation
		if (Screen.orientation == ScreenOrientation.Unknown)
		{
			GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object>() { { "Orientation", "Unknown" } });
			return;
		}
		if ((Screen.orientation == ScreenOrientation.PortraitUpsideDown) || (Screen.orientation == ScreenOrientation.Portrait))
		{
			if (feed.imageTexturePortrait == null)
			{
				Debug.Log("GameEngineNewsfeed: No newsfeed image for portrait orientation");
				// Only counts as a wrong-orientation event when no portrait download is still
				// pending, because that download will retry the show when it finishes.
				if (!imageIsDownloadingPortrait)
				{ 
					GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object>() { { "Orientation", "Portrait" } });
				}
				return;
			}
		}
		if ((Screen.orientation == ScreenOrientation.LandscapeLeft) || (Screen.orientation == ScreenOrientation.LandscapeLeft) || (Screen.orientation == ScreenOrientation.LandscapeRight))
		{
			if (feed.imageTextureLandscape == null)
			{
				Debug.Log("GameEngineNewsfeed: No newsfeed image for landscape orientation");
				if (!imageIsDownloadingLandscape)
				{
					GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Image Wrong Orientation", new Dictionary<string, object>() { { "Orientation", "Landscape" } });
				}
				return;
			}
		}

		// Pace
		if (ShouldPace())
		{
			return;
		}

		// Check timer
		if (DateTime.Now > nextShowDate)
		{
			// Make sure this location is in our show locations
			if (GameEngineMisc.CommaSeparatedStringMatches(hideLocations, location))
			{
				return;
			}
			if (GameEngineMisc.CommaSeparatedStringMatches(hideLocations, "All"))
			{
				return;
			}
			if (GameEngineMisc.CommaSeparatedStringMatches(showLocations, location))
			{
				ShowNewsfeed(feed);
			}
			else if (GameEngineMisc.CommaSeparatedStringMatches(showLocations, "All"))
			{
				ShowNewsfeed(feed);
			}
		}
	}
}
