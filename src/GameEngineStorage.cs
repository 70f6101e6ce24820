using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Adds storage persistence to the GameEngine.
/// </summary>
[Prefab]
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
	/// <summary>
	/// Install type.
	/// </summary>
	public enum InstallType
	{
		/// <summary>
		/// Unknonwn
		/// </summary>
		UNKNOWN = 0,

		/// <summary>
		/// Free
		/// </summary>
		FREE = 1,

		/// <summary>
		/// Paid
		/// </summary>
		PAID = 2
	}

	/// <summary>
	/// Property list file name.
	/// </summary>
	public string storageFileName = string.Empty;

	/// <summary>
	///  Property list.
	/// </summary>
	public GameEnginePropertyList plist;

	/// <summary>
	///  Install type of application.
	/// </summary>
	public GameEngineStorage.InstallType	appFirstInstallType;


	/// <summary>
	/// Install of current game version date.
	/// </summary>
	public DateTime installVersionDate;	// install of current game version

	/// <summary>
	/// Initial install date
	/// </summary>
	public DateTime installDate;		// initial install

	/// <summary>
	/// Start date.
	/// </summary>
	public DateTime startDate;		// app start

	/// <summary>
	/// Play time seconds.
	/// </summary>
	public int lastPlayedSeconds;

	/// <summary>
	/// Gets internal storage path for the given file.
	/// </summary>
	/// <returns>Path to use.</returns>
	/// <param name="fileName">File name.</param>
	public static string GetInternalStoragePath(string fileName)
	{
		string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
		// Fallback location built up front; it is used only when the Android files-dir query
		// returns null.
		string internalPath = "/data/data/" + Application.bundleIdentifier + "/files/" + fileName;

		try
		{
			IntPtr contextWrapper = AndroidJNI.FindClass("android/content/ContextWrapper");
			IntPtr filesDir_method = AndroidJNIHelper.GetMethodID(contextWrapper, "getFilesDir", "()Ljava/io/File;");
			using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity"))
				{
					IntPtr file = AndroidJNI.CallObjectMethod(currentActivity.GetRawObject(), filesDir_method, new jvalue[0]);
					IntPtr fileClass = AndroidJNI.FindClass("java/io/File");
					IntPtr getAbsolutePath_method = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");
					// Overwrites the persistentDataPath value only on success. If the JNI calls
					// throw, as in the editor, path keeps the persistentDataPath-based value and
					// is never null.
					path = AndroidJNI.CallStringMethod(file, getAbsolutePath_method, new jvalue[0]);
					if (path != null)
					{
						path = System.IO.Path.Combine(path, fileName);
						Debug.Log ("GameEngineStorage: internal path: " + path);
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.Log(ex.ToString());
		}

		if (path == null)
		{
			Debug.Log ("GameEngineStorage: Use internal fallback path " + path);
			path = internalPath;			
		}

		return path;
	}

	/// <summary>
	/// Gets the absolute storage path for the given file.
	/// </summary>
	/// <remarks>This is not necessarily where the file resides already.</remarks>
	/// <returns>Path to use.</returns>
	/// <param name="fileName">File name.</param>
	public static string GetAbsoluteStoragePath(string fileName)
	{
		return GetInternalStoragePath (fileName);
	}

	/// <summary>
	/// Gets the absolute existing storage path for the given file.
	/// </summary>
	/// <remarks>It attemps to migrate the file to the proper location.</remarks>
	/// <returns>The path the file resides in.</returns>
	/// <param name="fileName">File name.</param>
	public static string GetAbsoluteExistingStoragePath(string fileName)
	{
		string path = GetInternalStoragePath (fileName);
		
		try
		{
			// Probes legacy locations in a fixed order. In the editor, or when the current
			// location already has the file, no search happens. If nothing is found, the current
			// location is returned for a new file.
			if (!Application.isEditor	&& !System.IO.File.Exists(path))
			{
				path = "/data/data/" + Application.bundleIdentifier + "/files/" + fileName;
				if (!System.IO.File.Exists(path))
				{
					path = "/data/data/" + Application.bundleIdentifier + "/" + fileName;
					if (!System.IO.File.Exists(path))
					{
						//try old style
						path = Application.persistentDataPath + "/" + fileName;
						if (!System.IO.File.Exists(path))
						{
							//give up
							path = GetAbsoluteStoragePath(fileName);
						}
					}
				}
			}
		}
		catch
		{
			// Any exception while probing falls back to the current location rather than failing
			// the load.
			path = GetAbsoluteStoragePath(fileName);
		}
		
		return path;
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		storageFileName = "gameData.plist";

		plist = new GameEnginePropertyList();
		// Loading may read from a legacy location, but Save always writes to
		// GetAbsoluteStoragePath. The Save at the end of Awake is what moves the data to the
		// current location.
		plist.LoadFromFile (GetAbsoluteExistingStoragePath(storageFileName), "STORAGE_SECRET_PLACEHOLDER");
				
		// statistics on number of app starts
		Debug.Log ("GameEngineStorage: app start count is " + plist.addInt ("StartCount", 1));

		// install version buildup handling
		if (plist.getString ("LastPlayedVersion", string.Empty) == string.Empty)
		{
			plist.setString ("LastPlayedVersion", "0.0");
			plist.setDate ("InstallDate", DateTime.Now);
			plist.setString ("InstallType", "UNKNOWN");
			appFirstInstallType = InstallType.UNKNOWN;			
		}
		else
		{
			// Any stored value other than FREE or PAID leaves appFirstInstallType at its default,
			// UNKNOWN.
			switch (plist.getString ("InstallType", string.Empty))
			{
			case "FREE":
				appFirstInstallType = InstallType.FREE;
				break;

			case "PAID":
				appFirstInstallType = InstallType.PAID;
				break;
			}			
		}

		string appVersion = GameEngine.buildConfiguration.gameVersion;
		// Read before the upgrade branch overwrites it, so the log below shows the previous
		// version.
		string lastPlayedVersion = plist.getString("LastPlayedVersion", "0.0");

		if (GameEngine.buildConfiguration.gameVersion != plist.getString("LastPlayedVersion", string.Empty))
		{
			Debug.Log ("GameEngineStorage: Version upgrade from " + plist.getString ("LastPlayedVersion", string.Empty) + " to " + GameEngine.buildConfiguration.gameVersion);
			plist.setString ("LastPlayedVersion", GameEngine.buildConfiguration.gameVersion);
			plist.setDate ("InstallVersionDate", DateTime.Now);
			GameEngine.ResetAskToRateApp ();
		}

		// Fills in dates for files saved before these keys existed.
		if (!plist.ContainsKey ("InstallDate"))
		{
			plist.setDate ("InstallDate", DateTime.Now);
		}

		if (!plist.ContainsKey ("InstallVersionDate"))
		{
			plist.setDate ("InstallVersionDate", DateTime.Now);
		}

		installVersionDate = plist.getDate ("InstallVersionDate", DateTime.MinValue);
		installDate = plist.getDate ("InstallDate", DateTime.MinValue);
		startDate = DateTime.Now;
		lastPlayedSeconds = plist.getInt ("PlayTimeSeconds", 0);
		// Clamped so a corrupted negative value cannot reduce the play time total.
		if (lastPlayedSeconds < 0)
		{
			lastPlayedSeconds = 0;
		}

		Debug.Log ("GameEngineStorage: install Date         : " + installDate);
		Debug.Log ("GameEngineStorage: install Version Date : " + installVersionDate);
		Debug.Log ("GameEngineStorage: start Date           : " + startDate);
		Debug.Log ("GameEngineStorage: played Seconds       : " + lastPlayedSeconds);

		Debug.Log ("GameEngineStorage: app was installed as : " + ((appFirstInstallType == InstallType.PAID) ? "PAID" : ((appFirstInstallType == InstallType.FREE) ? "FREE" : "UNKNOWN")) + ", last played version " + lastPlayedVersion);

		// Persists the incremented start count and dates at once, even if the app never pauses or
		// quits.
		Save ();
	}

	/// <summary>
	/// The number of seconds for which the app was played.
	/// </summary>
	public int playedSeconds
	{
		get
		{
			// Wall-clock seconds since this start plus the stored total, truncated. For example,
			// 100 stored and 90.7 s elapsed gives 190. Both move on together at a pause, so repeated
			// saves overwrite the total rather than adding to it again.
			return lastPlayedSeconds + (int)DateTime.Now.Subtract (startDate).TotalSeconds;
		}
	}

	/// <summary>
	/// Raises the app config downloaded event.
	/// </summary>
	public void OnAppConfigDownloaded()
	{
		// initialize app install status once app congfig downloaded
		switch (plist.getString ("InstallType", string.Empty))
		{
		// The install type is decided once. After FREE or PAID is stored, later config downloads
		// neither change it nor log the install event again. It is written to disk only on the
		// next Save.
		case "":
		case "UNKNOWN":
			if (Convert.ToBoolean (GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath ("Pricing/AppIsFreeOnAppStore", false)))
			{
				appFirstInstallType = InstallType.FREE;
				plist.setString ("InstallType", "FREE");
				Debug.Log ("GameEngineStorage: mark game as FREE install");
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("App Install", new Dictionary<string, object>{{"Type", "Free"}, {"Version", GameEngine.buildConfiguration.gameVersion}});
			}
			else
			{
				appFirstInstallType = InstallType.PAID;
				plist.setString ("InstallType", "PAID");	
				Debug.Log ("GameEngineStorage: mark game as PAID install");				
				GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("App Install", new Dictionary<string, object>{{"Type", "Paid"}, {"Version", GameEngine.buildConfiguration.gameVersion}});
			}
			break;
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{

    }

	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name="pause">Whether app will be paused.</param>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			// Saves only when pausing, not on resume.
			Save (true);
			lastPlayedSeconds = playedSeconds;
		}
		// Time in the background is not played: counting starts again at each pause and resume.
		startDate = DateTime.Now;
	}

	/// <summary>
	/// Raises the application quit event.
	/// </summary>
	private void OnApplicationQuit()
	{
		Save (true);		
	}

	/// <summary>
	/// Save the game data.
	/// </summary>
	/// <param name="setPlayTime">Whether to set the play time seconds property.</param>
	public void Save(bool setPlayTime)
	{
		if (setPlayTime)
		{
			plist.setInt("PlayTimeSeconds", playedSeconds);
		}
		Save ();
	}

	/// <summary>
	/// Save the game data.
	/// </summary>
	/// <remarks>This does not set the play time property.</remarks>
	public void Save()
	{
        plist.SaveToFile (GetAbsoluteStoragePath(storageFileName), "STORAGE_SECRET_PLACEHOLDER");
	}

	/// <summary>
	/// Write the specified file atomically.
	/// </summary>
	/// <returns>Whether it was sucessfully saved.</returns>
	/// <param name="path">Path.</param>
	/// <param name="data">Data.</param>
	public static bool WriteToFileAtomically(string path, byte[] data)
	{
		bool success = false;
		
		// save atomically
		string tempPath = path + ".tmp";
		try
		{
			// Clears a leftover temp file from an earlier failed write. Errors are ignored because
			// FileMode.Create truncates it anyway.
			File.Delete (tempPath);
		}
		catch (Exception)
		{
		}
		FileStream fs = null;
		try
		{
			fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write);
			if (fs != null)
			{
				fs.Write (data, 0, data.Length);
				fs.Flush ();
				fs.Close ();
				fs = null;
				// File.Move throws if the destination exists, so the old file is deleted first.
				File.Delete (path);
				File.Move (tempPath, path);
				success = true;
			}
		}
		catch (Exception)
		{
			// On failure the temp file may remain. The next call deletes it.
			if (fs != null)
			{
				fs.Close ();
			}
		}
		
		if (!success)
		{
			Debug.Log ("failed to save " + path);
			return false;
		}

		return true;
	}
}
