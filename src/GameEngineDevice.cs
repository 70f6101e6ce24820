using System;
using UnityEngine;

/// <summary>
/// Tells which platform and device the game runs on.
/// </summary>
[Prefab]
public class GameEngineDevice : GameEngineSingleton<GameEngineDevice> {

	public enum Platform {
		iOS,
		Android,
		Amazon,
		WSA,
		MacOS,
		WebGL,
		XboxOne
	}

	// Android's Configuration.UI_MODE_TYPE_TELEVISION
	private const int UI_MODE_TYPE_TELEVISION = 4;

	private GameEngineDevice() : base() {
	}

	public Platform platform {
		get {
			switch(Application.platform) {
			case RuntimePlatform.IPhonePlayer:
				return Platform.iOS;
			case RuntimePlatform.WSAPlayerX86:
			case RuntimePlatform.WSAPlayerX64:
			case RuntimePlatform.WSAPlayerARM:
				return Platform.WSA;
			case RuntimePlatform.OSXPlayer:
				return Platform.MacOS;
			case RuntimePlatform.WebGLPlayer:
				return Platform.WebGL;
			case RuntimePlatform.XboxOne:
				return Platform.XboxOne;
			default:
				return Platform.Android;
			}
		}
	}

	/// <summary>
	/// Lower case platform name, used in file names.
	/// </summary>
	public string platformName {
		get { return platform.ToString().ToLowerInvariant(); }
	}

	/// <summary>
	/// Platform name to show and to use in config keys.
	/// </summary>
	public string platformReadableName {
		get {
			switch(platform) {
			case Platform.WSA:
				return "Windows";
			case Platform.MacOS:
				return "macOS";
			default:
				return platform.ToString();
			}
		}
	}

	/// <summary>
	/// Whether the device is an Android TV, asked from Android's UI mode; false off Android.
	/// </summary>
	public bool IsAndroidTV() {
		try {
			using(AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using(AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
					using(AndroidJavaObject uiModeManager = activity.Call<AndroidJavaObject>("getSystemService", "uimode")) {
						return uiModeManager.Call<int>("getCurrentModeType") == UI_MODE_TYPE_TELEVISION;
					}
				}
			}
		}
		catch(Exception ex) {
			Debug.Log("GameEngineDevice: no Android UI mode: " + ex.Message);
			return false;
		}
	}
}
