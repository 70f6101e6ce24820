using System;
using UnityEngine;

/// <summary>
/// The match: its state, statistics and clocks, which human player controls which figure, and the
/// replay recording. The match rules and the AI work on these fields.
/// </summary>
public class Game : MonoBehaviour
{
	/// <summary>
	/// Team1 and Team2 are 1 and 2, the indices of the stat arrays.
	/// </summary>
	public enum Team
	{
		NotSet,
		Team1,
		Team2
	}

	public enum Role
	{
		Goal,
		Player
	}

	public const float pi = Mathf.PI;

	/// <summary>
	/// Scaled frame time, 0 while paused.
	/// </summary>
	public static float deltaTime;

	/// <summary>
	/// deltaTime in frames of a 60 fps game: 1 at 60 fps, 2 at 30 fps, 0 while paused.
	/// </summary>
	public static float deltaTimeFactor;

	/// <summary>
	/// True while a replay is shown instead of the match.
	/// </summary>
	public static bool playbackModeActive;

	/// <summary>
	/// Raised for every recordable clip played; the running Game records it into the replay.
	/// </summary>
	static event Action<AudioClip, float> recordableAudioClipPlayed;

	[Header("Assembling")]
	public Joypad joypad;
	public Recorder recorder;
	public Ball ball;
	public Stick[] sticks;

	[Header("State")]
	public bool isGameRunning;
	public int start;
	public int end;
	public int endMatch;
	public int goal;
	public int kickoff;
	public int passTarget = -1;
	/// <summary>
	/// -1 or 1: the side Team1 plays towards.
	/// </summary>
	public int side = 1;
	/// <summary>
	/// Match time in sixtieths of a second, as the replay labels show it.
	/// </summary>
	public float gameTime;
	/// <summary>
	/// Figure (Stick.KI) controlled by each human player, -1 for none.
	/// </summary>
	public int[] controlledKI = new int[] { -1, -1, -1, -1 };

	[Header("Statistics")]
	public int[] stat_ball = new int[3];
	public int[] stat_score = new int[3];
	public int[] stat_shots = new int[3];
	public int[] stat_passes = new int[3];
	public int[] stat_passok = new int[3];
	public int[] stat_corner = new int[3];
	public int[] stat_penalty = new int[3];

	void Awake()
	{
		playbackModeActive = false;
		deltaTime = 0f;
		deltaTimeFactor = 0f;
	}

	/// <summary>
	/// The ball and the figures are handed to the recorder once, before the first recorded frame.
	/// </summary>
	void Start()
	{
		recorder.AddObject(ball.transform, RecordObject.RecordFlags.SavePhysics);
		foreach (Stick stick in sticks)
		{
			recorder.AddObject(stick.transform, RecordObject.RecordFlags.SavePhysics);
		}

		recordableAudioClipPlayed += OnRecordableAudioClipPlayed;
	}

	void Update()
	{
		deltaTime = Time.deltaTime;
		deltaTimeFactor = deltaTime * 60f;
	}

	/// <summary>
	/// Records one replay frame per fixed step of the running match; nothing is recorded while a
	/// replay is shown or the game is paused.
	/// </summary>
	void FixedUpdate()
	{
		deltaTime = Time.deltaTime;
		deltaTimeFactor = deltaTime * 60f;

		if (!playbackModeActive && deltaTime > 0f)
		{
			gameTime += deltaTimeFactor;
			recorder.Record(gameTime, Game.deltaTime);
			recorder.RecordNextFrame();
		}
	}

	void OnDestroy()
	{
		RemoveDelegates();
	}

	/// <summary>
	/// Stops or restarts game time.
	/// </summary>
	public static void SetPause(bool pause)
	{
		Time.timeScale = pause ? 0f : 1f;
	}

	/// <summary>
	/// Plays the clip as a sound effect, unless audio is muted, and records it into the replay.
	/// </summary>
	public static void PlayRecordableAudioClip(AudioClip clip, Vector3 position, float volume)
	{
		GameEngineAudio audio = GameEngineSingleton<GameEngineAudio>.Instance;
		if (!audio.muteAllAudio)
		{
			audio.audioSourceEffects.PlayOneShot(clip, volume);
		}

		if (recordableAudioClipPlayed != null)
		{
			recordableAudioClipPlayed(clip, volume);
		}
	}

	void OnRecordableAudioClipPlayed(AudioClip clip, float volume)
	{
		if (!playbackModeActive)
		{
			recorder.RecordAudioClip(clip, volume);
		}
	}

	/// <summary>
	/// Drops the handlers this Game subscribed, so nothing reaches it once the match is left.
	/// </summary>
	public void RemoveDelegates()
	{
		recordableAudioClipPlayed -= OnRecordableAudioClipPlayed;
	}

	/// <summary>
	/// True when a human player controls figure KI; with selectJoypad that player's joypad becomes
	/// the current one.
	/// </summary>
	public bool HasCtrl(int KI, bool selectJoypad)
	{
		int players = GameEngineSingleton<PlayerProfile>.Instance.players;
		for (int i = 0; i < players && i < controlledKI.Length; i++)
		{
			if (controlledKI[i] == KI)
			{
				if (selectJoypad)
				{
					joypad.currentJoypad = i;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Distance on the ground between the figure and the ball.
	/// </summary>
	public float distToBall(Stick stick)
	{
		return new Vector2(ball.x - stick.pos3d.x, ball.z - stick.pos3d.z).magnitude;
	}

	/// <summary>
	/// Random whole number from min to max, both included.
	/// </summary>
	public int rnd(int min, int max)
	{
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary>
	/// Enters or leaves replay mode: entering saves the recorded objects as they are, leaving puts
	/// them back; each figure is told as well.
	/// </summary>
	public void OnPlayback(bool playback)
	{
		playbackModeActive = playback;
		recorder.playbackMode = playback;

		if (playback)
		{
			recorder.SaveObjects();
		}
		else
		{
			recorder.RestoreObjects();
		}

		foreach (Stick stick in sticks)
		{
			stick.OnPlayback(playback);
		}
	}
}
