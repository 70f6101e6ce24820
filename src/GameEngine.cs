/*
 * Starts the app as a singleton component: Awake loads the active build configuration, then brings
 * up the debug, analytics, config, storage, quality, purchase, ads, game-center, newsfeed, input
 * and record singletons in a fixed order. Build and game configuration are cached in static
 * fields, filled either by Awake or on first property access, whichever comes first. After startup
 * a repeating poll compares screen size and orientation with the last seen values and raises
 * screenPropertiesChanged when one differs. Other code uses the location property, the quit flag
 * and the Android rating helpers.
 */
using System;
using Prime31;
using Rewired;
using UnityEngine;
using VacuumShaders.AmbientOcclusionGenerator;

[Prefab]
public class GameEngine : GameEngineSingleton<GameEngine>
{
	public string affiliatePHGLinkParameter;

	public string _location = string.Empty;

	public static event Action<string> locationChangedEvent;
    public static event Action screenPropertiesChanged;

	/// <summary>
	/// Set in OnApplicationQuit and never cleared here, so other code can tell that shutdown has
	/// begun.
	/// </summary>
	public static bool isQuitting;

    /// <summary>
    /// These hold the last screen values CheckScreenProperties saw, and Awake seeds them before
    /// polling starts.
    /// </summary>
    private int prevScreenWidth;
    private int prevScreenHeight;
    private ScreenOrientation prevScreenOrientation;

	private GameEngine() : base()
	{
	}

	private void OnApplicationQuit()
	{
		isQuitting = true;
	}

	void OnAppConfigDownloaded()
	{
	}

	private static GameEngineBuildConfiguration _buildConfiguration = null;
	public static GameEngineBuildConfiguration buildConfiguration
	{
		get {
				if(_buildConfiguration == null)
					GetBuildConfiguration();
				return _buildConfiguration;
			}
	}

    public static GameConfiguration _gameConfiguration = null;
    public static GameConfiguration gameConfiguration
    {
        get
        {
            // If the build configuration is already cached, GetBuildConfiguration returns without
            // touching this field, so the field is only filled by the first load.
            if (_gameConfiguration == null)
                GetBuildConfiguration();
            return _gameConfiguration;
        }
    }

	/// <summary>
	/// Loads once from the build settings prefab. With no active configuration it logs an error and
	/// returns with both caches still null, so the next property access tries again. The property
	/// read further down does not recurse because the field is set by then.
	/// </summary>
	private static void GetBuildConfiguration()
	{
		if(_buildConfiguration == null)
		{
			GameEngineBuildSettings buildSettings = GameEngineBuildSettings.getPrefab();

			_buildConfiguration = buildSettings.GetActiveConfiguration();
			if(_buildConfiguration == null)
			{
				Debug.LogError("GameEngine: Build error. No configuration active or missing. Built with: '" + buildSettings.activeConfigurationName + "'");
				return;
			}

			Debug.Log("GameEngine: Active build configuration: " + buildConfiguration.configurationName);
            _gameConfiguration = buildConfiguration.gameConfiguration;
		}
	}

	void Awake()
	{
    Debug.Log("+++ gameEngine awake");
		Application.targetFrameRate = 60;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Must run before the lines below that read appName and gameVersion from the
		// configuration.
		GetBuildConfiguration();

		GameEngineSingleton<GameEngineDebugSupport>.Initialize();
		
		Caching.CleanCache();

		Debug.Log("GameEngine: Initializing '" + buildConfiguration.appName + "'...");

		GameEngineSingleton<GameEngineAnalytics>.Initialize();
		GameEngineSingleton<GameEngineAnalyticsUnity>.Initialize();
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("App Start", new System.Collections.Generic.Dictionary<string, object> { {  "Version", buildConfiguration.gameVersion } } );

		GameEngineSingleton<GameEngineAppConfig>.Initialize();
		GameEngineSingleton<GameEngineStorage>.Initialize();

		GameEngineSingleton<GameEngineQuality>.Initialize();

		GameEngineSingleton<GameEngineInAppPurchase>.Initialize();
		GameEngineSingleton<GameEngineAds>.Initialize();
		GameEngineSingleton<GameEngineGameCenter>.Initialize();
		GameEngineSingleton<GameEngineNewsfeed>.Initialize();


		GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;

		// Share input controller singleton
		GameEngineSingleton<GameEngineInput>.Initialize();

		// Share other stuff singletons
		GameEngineSingleton<GameEngineRecord>.Initialize();

        prevScreenWidth = Screen.width;
        prevScreenHeight = Screen.height;
        prevScreenOrientation = Screen.orientation;
        // The method is invoked by its name as a string, so renaming CheckScreenProperties stops
        // the polling without a compile error; the first check is after 0.1s, then every 0.1s.
        InvokeRepeating("CheckScreenProperties", 0.1f, 0.1f);
    }

    public void CheckScreenProperties()
    {
        if(Screen.width != prevScreenWidth ||
           Screen.height != prevScreenHeight ||
           prevScreenOrientation != Screen.orientation)
        {
             // The event fires before the stored values are updated, so handlers must read the new
             // values from Screen.
             if(screenPropertiesChanged != null)
        		screenPropertiesChanged();    

            prevScreenWidth = Screen.width;
            prevScreenHeight = Screen.height;
            prevScreenOrientation = Screen.orientation;
        }
    }
	void Start()
	{
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
		}
		else
		{
			// Only on resume (pauseStatus false) does the config download check run, tagged "App
			// Resume".
			GameEngineSingleton<GameEngineAppConfig>.Instance.CheckForDownload("App Resume");
		}
	}

	public string MakeAffiliateLink(string url)
	{
		// Make affiliate links
		string target = null;
		// target starts as null, so the url is logged and returned unchanged.
		if(target == null)
			target = url;

		Debug.Log("GameEngine: Affiliate link '" + target + "'");
	    return target;
	}

	public string location
	{
			get { return _location; }
			set
			{
				_location = value;
				// Raised on every assignment, even when the value is the same.
				if(locationChangedEvent != null)
					locationChangedEvent(_location);
			}
	}
	       
	public static void ResetAskToRateApp()
	{
		EtceteraAndroid.resetAskForReview();
	}

	public void AskToRateApp(bool now = false)
	{
		// The Amazon platform never gets a review prompt; now=true asks at once, otherwise the
		// deferred askForReview variant is used.
		if(GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.Amazon)
			return;
		
		if(now)
		{
			EtceteraAndroid.askForReviewNow("Please support us and rate this game!",
		    							    "If you like this game please rate it 5 stars to keep free updates coming, thanks!",
											false);
		}
		else
		{
			EtceteraAndroid.askForReview(2, 1, 5, 	 
		    							 "Please support us and rate this game!",
		    							 "If you like this game please rate it 5 stars to keep free updates coming, thanks!",
										 false);		
		}
	}
}
