using System;
using UnityEngine;

/// <summary>
/// Screen video recording through Everyplay.
/// </summary>
[Prefab]
public class GameEngineRecord : GameEngineSingleton<GameEngineRecord> {

	public static event Action onRecordStarted;
	public static event Action onRecordStopped;

	private GameEngineRecord() : base() {
	}

	void Awake() {
		// The plug-in's static events are relayed as this class's static events; OnDestroy
		// unsubscribes, so a destroyed instance is never called.
		Everyplay.RecordingStarted += RecordingStarted;
		Everyplay.RecordingStopped += RecordingStopped;
	}

	void OnDestroy() {
		Everyplay.RecordingStarted -= RecordingStarted;
		Everyplay.RecordingStopped -= RecordingStopped;
	}

	private void RecordingStarted() {
		if(onRecordStarted != null)
			onRecordStarted();
	}

	private void RecordingStopped() {
		if(onRecordStopped != null)
			onRecordStopped();
	}

	/// <summary>
	/// The recorder supports it and the selected game mode allows it.
	/// </summary>
	public bool IsRecordingSupported() {
		// Throws when no game mode is selected in the profile, so selectedGameModeDefinition must
		// be set first.
		return Everyplay.IsRecordingSupported() && GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported;
	}

	public void StartRecording() {
		Everyplay.StartRecording();
	}

	public void StopRecording() {
		Everyplay.StopRecording();
	}

	public void PauseRecording() {
		Everyplay.PauseRecording();
	}

	public void ResumeRecording() {
		Everyplay.ResumeRecording();
	}

	public bool IsRecording() {
		return Everyplay.IsRecording();
	}

	public bool IsPaused() {
		return Everyplay.IsPaused();
	}

	public void PlayLastRecording() {
		Everyplay.PlayLastRecording();
	}
}
