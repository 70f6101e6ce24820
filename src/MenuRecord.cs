/*
 * Drives a replay screen for recorded play. Opening it prepares the recorder, sets the position
 * slider and the start and end time labels, and hides the HUD pause and record buttons; closing
 * restores them and the follow camera. Update advances playback in real time while autoplayBack is
 * on and playback mode is active, stepping recorder frames once their delays have elapsed, and
 * LateUpdate then applies the current frame. Record and Play tie the replay to GameEngineRecord,
 * and both record events refresh the button state.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class MenuRecord : Menu
{
	public Button buttonClose;
	public Button buttonPlayPause;
	public Button buttonPrev;
	public Button buttonNext;
	public Button buttonRewind;
	public Button buttonRecord;
	
	public Sprite imageRecordOn;
	public Sprite imageRecordOff;
	public Sprite imagePause;
	public Sprite imagePlay;
	
	public Hud hud;
	public Recorder recorder;
	public bool autoplayBack = false;
	public Game game;
	public Slider sliderPosition;
	/// <summary>
	/// Unscaled seconds since the last frame step; zeroed on every step, seek and start.
	/// </summary>
	public float playbackTime = 0;
	
	public Text labelTimeStart;
	public Text labelTimeEnd;
	
	public Camera cameraGoalLeft;
	public Camera cameraGoalRight;
	public Camera cameraTop;
	public Camera cameraFollow;
	
	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonPlayPause.gameObject;
		
		// Paired with the unsubscribes in OnMenuClose.
		GameEngineRecord.onRecordStarted += UpdateButtonState;
		GameEngineRecord.onRecordStopped += UpdateButtonState;
		
		UpdateButtonState();
		
		// normalize recordings
		recorder.PlaybackNormalize();
		
		// update slider
		sliderPosition.maxValue = recorder.PlaybackSize();
		
		// update labels
		int m1, s1;
		float t1 = recorder.PlaybackGameTime(0);
		// Same formatting as UpdatePlaybackTime: t1 7260 gives m1 2 and s1 60/60 = 1, shown as
		// 2:01.
		m1 = (int)t1 / 3600;
		s1 = ((int)t1 % 3600) / 60;
		labelTimeStart.text = string.Format("{0}:{1:00}", m1, s1);

		t1 = recorder.PlaybackGameTime(recorder.PlaybackSize());
		m1 = (int)t1 / 3600;
		s1 = ((int)t1 % 3600) / 60;
		labelTimeEnd.text = string.Format("{0}:{1:00}", m1, s1);
		
		// Seeking also stops clips and writes the HUD time for the first frame.
		PlaybackSeek(0);
		
		// controls
		game.joypad.UpdateControls();
		
		// hide pause and record
		hud.buttonPause.gameObject.SetActive(false);
		hud.buttonRecord.gameObject.SetActive(false);
	}
	
	public override void OnMenuClose()
	{	
		hud.buttonPause.gameObject.SetActive(true);
		hud.buttonRecord.gameObject.SetActive(true);
		
		cameraFollow.gameObject.SetActive(true);
		cameraGoalLeft.gameObject.SetActive(false);
		cameraGoalRight.gameObject.SetActive(false);
		cameraTop.gameObject.SetActive(false);

		GameEngineRecord.onRecordStarted -= UpdateButtonState;
		GameEngineRecord.onRecordStopped -= UpdateButtonState;
		
		// stop playing sounds
		recorder.PlaybackStopAllAudioClips();
		
		base.OnMenuClose();
		
		// controls
		game.joypad.UpdateControls();

	}
	
	/// <summary>
	/// Entering pauses the game and rewinds; leaving stops autoplay and any recording before the
	/// game exits playback.
	/// </summary>
	public void OnPlayback(bool playback)
	{
		if (playback)
		{
			Game.SetPause(true);
			game.OnPlayback(true);
			recorder.PlaybackRewind();
		}
		else
		{
			PlaybackStop();
			GameEngineSingleton<GameEngineRecord>.Instance.StopRecording();
			game.OnPlayback(false);
		}
	}
	
	public void PlaybackPrev()
	{
		playbackTime = 0;
		recorder.PlaybackPrev();
	}
	
	public void PlaybackNext()
	{
		playbackTime = 0;
		recorder.PlaybackNext(false);
	}
	
	public void PlaybackSeek(float value)
	{
		playbackTime = 0;
		recorder.PlaybackStopAllAudioClips();
		// The slider value is truncated to a frame index.
		recorder.PlaybackSeek((int) value);
		UpdatePlaybackTime();
	}
	
	public void PlaybackStart()
	{
		autoplayBack = true;
		playbackTime = 0;
		UpdateButtonState();
	}
	
	public void PlaybackStop()
	{
		autoplayBack = false;
		UpdateButtonState();
	}
	
	public void Play()
	{
		// While recording, the button pauses or resumes recording together with the replay;
		// otherwise it toggles autoplay.
		if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording())
		{
			if (GameEngineSingleton<GameEngineRecord>.Instance.IsPaused())
			{
				// paused and pushed, record again
				
				GameEngineSingleton<GameEngineRecord>.Instance.ResumeRecording();
				PlaybackStart();
			}
			else
			{
				GameEngineSingleton<GameEngineRecord>.Instance.PauseRecording();
				PlaybackStop();
			}
		}
		else
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
			
			// playback and pushed, pause
			if (autoplayBack) {
				PlaybackStop();
			}
			else {
				PlaybackStart();
			}
		}
		UpdateButtonState();
	}
	
	public void PlayRewind()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		recorder.PlaybackRewind();
		PlaybackStart();
		UpdateButtonState();
	}

	public void UpdatePlaybackTime()
	{
		int m1, s1;
		float t = recorder.PlaybackGameTime();

		m1 = (int)t / 3600;
		s1 = ((int)t%3600) / 60;
		hud.time.text = string.Format("{0}:{1:00}", m1, s1);
	}

	public override void Update()
	{
		base.Update();
		
		if (autoplayBack && Game.playbackModeActive)
		{
			playbackTime += Time.unscaledDeltaTime;
			
			float frameDelay;
			// A true result is handled as the end: a running recording is finished through Record,
			// otherwise autoplay stops.
			if (recorder.PlaybackGetDelayOfFrame(out frameDelay))
			{
				if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording())
				{
					Record();
				}
				else {
					PlaybackStop();
				}
				return;
			}
			else
			{
				float delta = 1.0f / 60.0f;
				// Frames of 1/60 s still to wait, with int truncation rounding toward zero. With
				// delay 0.05, elapsed 0.1 gives -3, so the loop steps four frames; elapsed 0.04
				// gives 0 and one step; elapsed 0.02 gives 1, so it waits.
				int currentFrameDif = (int)( (frameDelay - playbackTime)/delta );
				if (currentFrameDif >= 1)
					return;

				for (int i = currentFrameDif; i <= 0; ++i)
				{
					if (recorder.PlaybackNext(true))
					{
						if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording())
						{
							Record();
						}
						else {
							PlaybackStop();
						}
						return;
					}				
				}
			
				// Any leftover time beyond the stepped frames is dropped.
				playbackTime = 0;
				
				UpdatePlaybackTime();
			}
		}
		
		/* don't trigger handlers */
		sliderPosition.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
		// The first persistent listener is switched off while the position is written, so the
		// programmatic value does not fire it; it is restored to RuntimeOnly afterwards.
		sliderPosition.value = recorder.PlaybackPosition();
		sliderPosition.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}
	
	public void LateUpdate()
	{
		// only update frame on LateUpdate, so that camera and everything else can be updated before

		if (Game.playbackModeActive)
			recorder.PlaybackCurrentFrame();		
	}
	
	public void UpdateButtonState()
	{
		// While recording, the transport buttons are disabled and the record button's interactable
		// state is left as it was; otherwise record is enabled only if recording is supported.
		if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording())
		{
			buttonPlayPause.interactable = false;
			buttonPrev.interactable = false;
			buttonNext.interactable = false;
			buttonRewind.interactable = false;
			buttonRecord.image.sprite = imageRecordOn;
		}
		else
		{
			buttonPlayPause.interactable = true;
			buttonPrev.interactable = true;
			buttonNext.interactable = true;
			buttonRewind.interactable = true;
			buttonRecord.image.sprite = imageRecordOff;
			
			if (!GameEngineSingleton<GameEngineRecord>.Instance.IsRecordingSupported())
			{
				buttonRecord.interactable = false;
			}
			else
			{
				buttonRecord.interactable = true;
			}
		}
		
		if (autoplayBack)
			buttonPlayPause.image.sprite = imagePause;
		else 
			buttonPlayPause.image.sprite = imagePlay;
	}
	
	/// <summary>
	/// Toggles recording. Stopping also stops replay, attaches team names and scores as metadata,
	/// and plays the result. Starting replays from the current point, or from the beginning if
	/// already at the end.
	/// </summary>
	public void Record()
	{		
		if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording())
		{
			// stop replaying
			PlaybackStop();
			
			// stop recording
			GameEngineSingleton<GameEngineRecord>.Instance.StopRecording();
			
			// title 
			Everyplay.SetMetadata("gamename", "Stickman Soccer 2016");
			Everyplay.SetMetadata("teamSelf", GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam);
			Everyplay.SetMetadata("teamOther", GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam);
			// Score slot 1 is reported as the own side and slot 2 as the other.
			Everyplay.SetMetadata("scoreSelf", game.stat_score[1].ToString());
			Everyplay.SetMetadata("scoreOther", game.stat_score[2].ToString());
			GameEngineSingleton<GameEngineRecord>.Instance.PlayLastRecording();
		}
		else 
		{
			// start replaying, rewinding first if at the end
			float frameDelay;
			if (recorder.PlaybackGetDelayOfFrame(out frameDelay)) {
				PlayRewind();
			}
			else {
				PlaybackStart();
			}
			
			// start recording
			GameEngineSingleton<GameEngineRecord>.Instance.StartRecording();
		}
		
		UpdateButtonState();	
	}
	
	public void OnCameraSelected (string camera)
	{
		// All four cameras are switched off first, so an unrecognised name leaves none active.
		cameraFollow.gameObject.SetActive(false);
		cameraGoalLeft.gameObject.SetActive(false);
		cameraGoalRight.gameObject.SetActive(false);
		cameraTop.gameObject.SetActive(false);
			
		if (camera == "Follow")
			cameraFollow.gameObject.SetActive(true);
		
		if (camera == "GoalLeft")
			cameraGoalLeft.gameObject.SetActive(true);
		
		if (camera == "GoalRight")
			cameraGoalRight.gameObject.SetActive(true);

		if (camera == "Top")
			cameraTop.gameObject.SetActive(true);
	}

	public void OnCloseClicked()
	{
		// Closing is delegated to the HUD's record handler.
		hud.OnRecordClicked();
	}
}
