/*
 * Fetches a remote property-list app config once per launch and then at most once an hour, and
 * tells listeners when it arrives. Awake builds a platform-specific URL with a cache-busting query
 * and calls CheckForDownload. CheckForDownload starts the DownloadAppConfig coroutine, which hands
 * success to AppConfigDownloaded. isDownloading keeps downloads from overlapping, and a stored
 * last-download date throttles repeats. A listener added after a successful download is called at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Prefab]
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig> {

	// ----------------------------------------------------------------------------
	// DELEGATES
	public delegate void AppConfigDownloadedDelegate();
	/// <summary>
	/// Backing field for the custom event accessors below; AppConfigDownloaded invokes it directly.
	/// </summary>
	private static AppConfigDownloadedDelegate _appConfigDownloadedEvent;
	public static event AppConfigDownloadedDelegate appConfigDownloadedEvent 
	{ 
		add 
		{ 
			_appConfigDownloadedEvent = (AppConfigDownloadedDelegate)Delegate.Combine (_appConfigDownloadedEvent, value);
			// A listener that subscribes after a successful download runs right away, so it does
			// not wait for a later refresh that the throttle may never allow.
			if (Instance.hasDownloaded)
			{
				value();
			}
		} 
		remove 
		{ 
			_appConfigDownloadedEvent = (AppConfigDownloadedDelegate)Delegate.Remove (_appConfigDownloadedEvent, value);
		} 
	}

	// ----------------------------------------------------------------------------
	// ESSENTIAL PROPERTIES
	public string appConfigFile = null;

	public GameEnginePropertyList appConfig;

	public bool hasDownloaded = false;

	public bool isDownloading = false;

	// ----------------------------------------------------------------------------
	// CONVENIENCE METHODS
	IEnumerator DownloadAppConfig()
	{
		WWW www = new WWW(appConfigFile);
		yield return www;
		if (String.IsNullOrEmpty(www.error))
		{
			AppConfigDownloaded(www);
		}
		else
		{
			GameEngineAnalytics.Instance.LogEvent("Appconfig Failed", new Dictionary<string, object>(){
				{ "Reason", www.error }
			});

			Debug.Log("GameEngineAppConfig: Failed to download appconfig, " + www.error);
		}

		// Cleared after both success and failure, so the next CheckForDownload can start a new
		// request.
		isDownloading = false;
	}
	
	public void CheckForDownload(string reason)
	{
		float MAXAGE = 3600;	// 1 hour

		if (appConfigFile == null)
		{
			return;
		}

		if (isDownloading)
		{
			return;
		}

		// The age check runs only after a download has succeeded in this session, so the first
		// call after launch always downloads when a URL exists.
		if (hasDownloaded)
		{
			DateTime lastDownloaded = GameEngineStorage.Instance.plist.getDate("AppConfigLastDownloadDate", DateTime.MinValue);
			// With no stored date, DateTime.MinValue makes the age huge, so the download goes
			// ahead.
			if (lastDownloaded == DateTime.MinValue)
			{
				lastDownloaded = DateTime.MinValue;
				GameEngineStorage.Instance.plist.setDate("AppConfigLastDownloadDate", lastDownloaded);
			}

			// Example: a last download 1800 seconds ago is under 3600, so the call returns without
			// downloading; 4000 seconds ago it proceeds.
			if (DateTime.Now.Subtract(lastDownloaded).TotalSeconds < MAXAGE)
			{
				Debug.Log("GameEngineAppConfig: don't downloaded appconfig, too early");
				return;
			}
		}

		isDownloading = true;
		Debug.Log("GameEngineAppConfig: downloading appconfig....");
		// The timestamp is written before the request runs, so a failed download still counts
		// toward the one-hour throttle.
		GameEngineStorage.Instance.plist.setDate("AppConfigLastDownloadDate", DateTime.Now);
		GameEngineAnalytics.Instance.LogEvent("Appconfig Download", new Dictionary<string, object>(){
			{ "Reason", reason}
		});
		// Started by method name, which is why DownloadAppConfig has no caller in code.
		StartCoroutine("DownloadAppConfig");
	}

	void Awake()
	{
		appConfig = new GameEnginePropertyList();
		// Only the suffix changes per platform: Android, Amazon and MacOS use the device's
		// platform name, while iOS and any unlisted platform get the bare versioned file.
		switch (GameEngineDevice.Instance.platform)
		{
		case GameEngineDevice.Platform.Android:
			appConfigFile =  "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineDevice.Instance.platformName + ".plist";
			break;
			
		case GameEngineDevice.Platform.Amazon:
			appConfigFile =  "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineDevice.Instance.platformName + ".plist";
			break;
			
		case GameEngineDevice.Platform.WSA:
			appConfigFile =  "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".windows.plist";
			break;
			
		case GameEngineDevice.Platform.MacOS:
			appConfigFile =  "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineDevice.Instance.platformName + ".plist";
			break;

		case GameEngineDevice.Platform.WebGL:
			appConfigFile =  "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".webgl.plist";
			// This return skips the nocache suffix and the download at start, but appConfigFile is
			// left non-null.
			return;			// no appconfig for WebGL
			
		case GameEngineDevice.Platform.XboxOne:
			appConfigFile =  "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".xboxone.plist";
			break;

		default:
		case GameEngineDevice.Platform.iOS:
			appConfigFile =  "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".plist";
			break;

		}

		// Seconds since 1970 on the local clock, with a fractional part, go into the query, for
		// example ?nocache=12345.6, so each launch asks for a fresh URL instead of a cached copy.
		TimeSpan unixTime = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0));
		appConfigFile = appConfigFile + "?nocache=" + unixTime.TotalSeconds;

		Debug.Log("GameEngineAppConfig: appconfig file located at '" + appConfigFile + "'");

		CheckForDownload("App Start");
	}

	void Start ()
	{
	}

	void AppConfigDownloaded(WWW www)
	{
		this.hasDownloaded = true;
		
		Debug.Log("GameEngineAppConfig: appconfig file downloaded successfully");

		// A new list replaces the old one rather than merging into it, so keys missing from the
		// new file are dropped.
		this.appConfig = new GameEnginePropertyList();
		this.appConfig.LoadFromString(www.text);

		// Storage is told before the event listeners run, so they see whatever storage does with
		// the new config.
		GameEngineStorage.Instance.OnAppConfigDownloaded();
	
		if (_appConfigDownloadedEvent != null)
		{
			_appConfigDownloadedEvent();
		}
		GameEngineAnalytics.Instance.LogEvent("Appconfig Success");
	}
}
