// Plain stand-in for part of the Unity engine: Application (as a player build on Android) and
// SceneManagement.SceneManager.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		XboxOne = 27,
		tvOS = 31,
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		// A fixed stand-in value: no setting changes it.
		public static string bundleIdentifier { get { return "com.standin.player"; } }

		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		// UNITY_PERSISTENT_DATA_PATH when set (read at each access), else a folder under the
		// user's home.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".standin-player");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); StandIn.RequestQuit(); }
		public static void LoadLevel(string name) { StandIn.RequestLoad(name); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { StandIn.RequestLoad(sceneName); }
	}
}
