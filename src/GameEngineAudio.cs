using UnityEngine;

/// <summary>
/// Menu sounds and background music; the mute setting is kept in storage.
/// </summary>
[Prefab]
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio> {

	/// <summary>
	/// Looping music source.
	/// </summary>
	public AudioSource audioSourceBackground;
	/// <summary>
	/// Source for clicks and one-shot sounds.
	/// </summary>
	public AudioSource audioSourceEffects;

	public AudioClip audioClipBackgroundMusic;
	public AudioClip audioClipClick;
	public AudioClip audioClipClickNext;

	private const string STORAGE_KEY = "MuteAllAudio";

	private GameEngineAudio() : base() {
	}

	public bool muteAllAudio {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool(STORAGE_KEY, false); }
		set {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool(STORAGE_KEY, value);
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}
	}

	public void Click(bool next) {
		PlayOneShot(next ? audioClipClickNext : audioClipClick, false);
	}

	public void PlayOneShot(AudioClip clip, bool ignoreMute) {
		if(muteAllAudio && !ignoreMute)
			return;
		audioSourceEffects.PlayOneShot(clip);
	}

	/// <summary>
	/// Plays the music source unless muted, with the menu music when no other clip is set.
	/// </summary>
	public void PlayBackgroundMusic() {
		if(muteAllAudio)
			return;
		if(audioSourceBackground.clip == null)
			audioSourceBackground.clip = audioClipBackgroundMusic;
		if(!audioSourceBackground.isPlaying)
			audioSourceBackground.Play();
	}

	public void StopBackgroundMusic() {
		audioSourceBackground.Stop();
	}
}
