// Plain stand-in for part of the Unity engine: AudioSource. No sound is output; a source keeps
// its settings and its play state.
namespace UnityEngine
{
	/// <summary>
	/// Play starts the clip, Stop ends it. A non-looping clip with a known length (AudioClip.length
	/// above 0) stops playing once that many seconds of Time.realtimeSinceStartup have passed; with
	/// no length it plays until stopped. PlayOneShot keeps the last clip shot (lastOneShotClip)
	/// without changing the play state.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		/// <summary>Kept only: the stand-in starts no source by itself.</summary>
		public bool playOnAwake = true;

		bool playing;
		float startedAt;

		/// <summary>Stand-in record of the last PlayOneShot, for hosts and tests.</summary>
		public AudioClip lastOneShotClip { get; private set; }

		public bool isPlaying
		{
			get
			{
				if (!playing)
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
			get { return playing ? Time.realtimeSinceStartup - startedAt : 0f; }
		}

		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			playing = true;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip == null)
			{
				return;
			}
			lastOneShotClip = clip;
		}
	}
}
