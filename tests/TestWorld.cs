using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Prime31;
using Rewired;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts in an empty engine world with its own data folder, fresh plug-in state and
/// its log captured.
/// </summary>
public abstract class TestWorld : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "soccer-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter log = new StringWriter();
	readonly TextWriter standardOutput = Console.Out;

	static TestWorld()
	{
		// Nothing reaches the network: the app config's https address at start-up goes to a
		// closed local port and fails as it does offline. Tests download from file:// URLs.
		HttpClient.DefaultProxy = new WebProxy("http://localhost:9");
	}

	protected TestWorld()
	{
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Console.SetOut(log);
		StandIn.Reset();
		GoogleIAB.ResetForTest();
		// A fresh start has no listeners on the game's static events: drop those of earlier tests' objects.
		foreach (Type type in typeof(GameEngine).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly)
					field.SetValue(null, null);
		// A fresh start also reads the build settings again.
		typeof(GameEngine).GetField("_buildConfiguration", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		GameEngine._gameConfiguration = null;
		ReInput.controllers.joystickCount = 0;
		EtceteraAndroid.resetAskForReview();
		QualitySettings.SetQualityLevel(1);
	}

	/// <summary>What the game logged since the test began.</summary>
	protected string Log { get { return log.ToString(); } }

	/// <summary>Runs frames of 1/60 s.</summary>
	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			StandIn.Tick(1f / 60f);
	}

	public virtual void Dispose()
	{
		StandIn.Reset();
		if (Everyplay.IsRecording())
			Everyplay.StopRecording();
		Console.SetOut(standardOutput);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		Directory.Delete(dataPath, true);
	}
}
