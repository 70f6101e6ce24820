// Plain stand-in for the Everyplay screen-video plug-in: keeps the recording and paused state,
// raises its started/stopped events, logs metadata and playback; no video is captured.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public static event Action RecordingStarted;
	public static event Action RecordingStopped;

	private static bool recording;
	private static bool paused;
	private static bool hasRecording;
	private static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

	public static bool IsRecordingSupported()
	{
		// Always true in this stub; the real plug-in answers per device.
		return true;
	}

	public static bool IsRecording()
	{
		return recording;
	}

	public static bool IsPaused()
	{
		return recording && paused;
	}

	public static void StartRecording()
	{
		if (recording)
			return;
		recording = true;
		paused = false;
		metadata.Clear();
		if (RecordingStarted != null)
			RecordingStarted();
	}

	public static void StopRecording()
	{
		if (!recording)
			return;
		recording = false;
		paused = false;
		hasRecording = true;
		if (RecordingStopped != null)
			RecordingStopped();
	}

	public static void PauseRecording()
	{
		if (recording)
			paused = true;
	}

	public static void ResumeRecording()
	{
		paused = false;
	}

	public static void SetMetadata(string key, object val)
	{
		metadata[key] = val;
	}

	public static void PlayLastRecording()
	{
		if (!hasRecording)
			return;
		List<string> values = new List<string>();
		foreach (KeyValuePair<string, object> entry in metadata)
			values.Add(entry.Key + "=" + entry.Value);
		Debug.Log("Everyplay: playing last recording (" + string.Join(", ", values) + ")");
	}
}
