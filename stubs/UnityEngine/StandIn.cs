// Plain stand-in for part of the Unity engine: the engine's own part, played by the host and
// the tests. Scenes are built in code by registered builders; Tick runs one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class StandIn
	{
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static string s_PendingScene;
		static bool s_QuitMessagePending;
		static float s_FixedTime;

		// Set by Application.Quit; the host stops ticking when it is true.
		public static bool QuitRequested { get; private set; }

		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

		// Loads at once: destroys every root object not kept with DontDestroyOnLoad, then runs
		// the scene's builder.
		public static void LoadScene(string name)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Debug.Log("Loading scene '" + name + "'");
			foreach (GameObject go in GameObject.s_All.ToArray())
				if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad)
					Object.DestroyNow(go);
			Time.timeSinceLevelLoad = 0f;
			build();
		}

		// Application.LoadLevel and SceneManager.LoadScene: the scene loads at the start of the
		// next frame.
		internal static void RequestLoad(string name) { s_PendingScene = name; }

		internal static void RequestQuit()
		{
			QuitRequested = true;
			s_QuitMessagePending = true;
		}

		// One frame of deltaTime unscaled seconds.
		public static void Tick(float deltaTime)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			
			Time.realtimeSinceStartup += deltaTime;
			float scaled = deltaTime * Time.timeScale;
			Time.deltaTime = scaled;
			Time.time += scaled;
			Time.timeSinceLevelLoad += scaled;
			if (s_PendingScene != null)
			{
				string scene = s_PendingScene;
				s_PendingScene = null;
				LoadScene(scene);
			}

			foreach (MonoBehaviour behaviour in MonoBehaviour.s_All.ToArray())
			{
				if (!behaviour.m_Started && behaviour.m_Awoken && behaviour.isRunning)
				{
					behaviour.m_Started = true;
					behaviour.SendMessageInternal("Start");
				}
			}

			// Fixed steps catch up with the frame's time; inside them time and deltaTime are the
			// fixed step's.
			float frameTime = Time.time;
			while (Time.fixedDeltaTime > 0f && s_FixedTime + Time.fixedDeltaTime <= frameTime)
			{
				s_FixedTime += Time.fixedDeltaTime;
				Time.time = s_FixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				SendToStarted("FixedUpdate");
			}
			Time.time = frameTime;
			Time.deltaTime = scaled;

			SendToStarted("Update");
			MonoBehaviour.RunInvocations();
			MonoBehaviour.RunCoroutines();
			SendToStarted("LateUpdate");
			Object.RunPendingDestroys();

			if (s_QuitMessagePending)
			{
				s_QuitMessagePending = false;
				SendToAll("OnApplicationQuit");
			}
		}

		static void SendToStarted(string message)
		{
			foreach (MonoBehaviour behaviour in MonoBehaviour.s_All.ToArray())
				if (behaviour.m_Started && behaviour.isRunning)
					behaviour.SendMessageInternal(message);
		}

		static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour behaviour in MonoBehaviour.s_All.ToArray())
				if (!behaviour.m_Destroyed && behaviour.m_GameObject.activeInHierarchy)
					behaviour.SendMessageInternal(message, args);
		}

		// The application goes to the background (true) or comes back (false).
		public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

		// Destroys every object (DontDestroyOnLoad ones too) and puts time, the screen, the
		// quit request, a pending load and the resources cache back to the start.
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_All.ToArray())
				if (go.m_Transform.m_Parent == null)
					Object.DestroyNow(go);
			GameObject.s_All.Clear();
			MonoBehaviour.s_All.Clear();
			MonoBehaviour.s_Coroutines.Clear();
			MonoBehaviour.s_Invocations.Clear();
			Object.ClearPendingDestroys();
			Time.Reset();
			s_FixedTime = 0f;
			s_PendingScene = null;
			s_QuitMessagePending = false;
			QuitRequested = false;
			Screen.Reset();
			Application.targetFrameRate = -1;
			Resources.ClearCache();
			Input.ResetInput();
		}
	}
}
