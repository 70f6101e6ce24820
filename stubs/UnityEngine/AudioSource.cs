// Plain stand-in for part of the Unity engine: AudioSource and AudioListener. No sound is
// output; a source keeps its settings and its play state.
namespace UnityEngine
{
	/// <summary>
	/// Play starts the clip, Stop ends it, Pause holds it until UnPause or Play. A non-looping clip
	/// with a known length (AudioClip.length above 0) stops playing once that many seconds of
	/// Time.realtimeSinceStartup have passed; with no length it plays until stopped. PlayOneShot
	/// counts the shots fired (oneShotCount, lastOneShotClip) without changing the play state.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public bool loop;
		/// <summary>Kept only: the stand-in starts no source by itself.</summary>
		public bool playOnAwake = true;

		bool playing;
		bool paused;
		float playedSeconds;
		float startedAt;

		/// <summary>Stand-in record of PlayOneShot calls, for hosts and tests.</summary>
		public int oneShotCount { get; private set; }
		public AudioClip lastOneShotClip { get; private set; }

		public bool isPlaying
		{
			get
			{
				if (!playing || paused)
				{
					return false;
				}
				if (!loop && clip != null && clip.length > 0f && time >= clip.length)
				{
					playing = false;
				}
				return playing;
			}
		}

		/// <summary>Seconds into the clip.</summary>
		public float time
		{
			get { return playing && !paused ? playedSeconds + Time.realtimeSinceStartup - startedAt : playedSeconds; }
		}

		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			playing = true;
			paused = false;
			playedSeconds = 0f;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			playedSeconds = 0f;
		}

		public void Pause()
		{
			if (playing && !paused)
			{
				playedSeconds = time;
				paused = true;
			}
		}

		public void UnPause()
		{
			if (playing && paused)
			{
				paused = false;
				startedAt = Time.realtimeSinceStartup;
			}
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null)
			{
				return;
			}
			oneShotCount++;
			lastOneShotClip = clip;
		}
	}

	/// <summary>The global listener settings.</summary>
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
