/*
 * Records the transforms, sprite visibility, per-frame times and one-shot sounds of registered
 * objects into ring buffers of Defs.recordFrames slots, then plays them back frame by frame. While
 * recording, the caller stores a frame with Record, may attach a clip with RecordAudioClip, and
 * advances with RecordNextFrame, which wraps writePos to 0 and sets wrapped once the buffer fills.
 * After a wrap, the Playback methods treat readPos as a linear index and rely on PlaybackNormalize
 * to put the oldest frame at 0 and the newest at size-1. SaveObjects and RestoreObjects snapshot
 * live transforms, plus Rigidbody velocities when flagged, and put them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class Recorder : MonoBehaviour {
	
	public List<RecordObject> objects;
	public List<AudioSource> audioSources;
	public bool record = false;
	
	/// <summary>
	/// These are parallel per-frame arrays, indexed by writePos while recording and by readPos
	/// during playback; a null audio entry means that frame has no sound.
	/// </summary>
	public AudioSource[] audio = new AudioSource[Defs.recordFrames];
	public float[] audioVolume = new float[Defs.recordFrames];
	public float[] time = new float[Defs.recordFrames];
	public float[] frameTime = new float[Defs.recordFrames];
	/// <summary>
	/// size is the ring length, which Reset sets to Defs.recordFrames; wrapped marks that writePos
	/// has passed the end at least once, and this changes which slots hold data.
	/// </summary>
	public int writePos, readPos, size;
	public bool wrapped;
	public bool playbackMode = false;
	public float lastDeltaTime = 0f;
	
	void Awake() {
		objects = new List<RecordObject>();
		audioSources = new List<AudioSource>();
		Reset();
	}
	
	/// <summary>
	/// Attaches a sound to the frame at writePos, so a second call in the same frame replaces the
	/// first. One AudioSource is kept per distinct clip: one holding the same clip is reused,
	/// otherwise a new non-looping component is added. A null clip or zero volume records nothing.
	/// </summary>
	public void RecordAudioClip(AudioClip audioClip, float volume = 1f) {
		if (audioClip == null || volume == 0) {
			return;
		}
		
		foreach(var audioSource in audioSources) {
			if (audioSource.clip == audioClip) {
				audio[writePos] = audioSource;
				audioVolume[writePos] = volume;
				return;
			}
		}
		
		var recordAudioSource = gameObject.AddComponent<AudioSource>();
		recordAudioSource.clip = audioClip;
		recordAudioSource.playOnAwake = false;
		recordAudioSource.loop = false;
		audioSources.Add(recordAudioSource);
		audio[writePos] = recordAudioSource;
		audioVolume[writePos] = volume;
	}
	
	public void AddObject(Transform transform, RecordObject.RecordFlags recordFlags = RecordObject.RecordFlags.RecordDefaults) {
		var obj = new RecordObject();
		obj.transform = transform;
		obj.recordFlags = recordFlags;
		// The visibility array is allocated only when this flag is set and a SpriteRenderer
		// exists; recording and playback skip it whenever spriteRenderer is null.
		if ((recordFlags & RecordObject.RecordFlags.RecordSpriteRendererActive) != 0) {
			obj.spriteRenderer = transform.GetComponent<SpriteRenderer>();
			if (obj.spriteRenderer != null) {
				obj.spriteRendererActive = new bool[Defs.recordFrames];
			}
		}
		objects.Add(obj);
	}
	
	public void Reset() {
		writePos = 0;
		readPos = 0;
		size = Defs.recordFrames;
		wrapped = false;
		lastDeltaTime = 0;
		audio[writePos] = null;
	}
	
	/// <summary>
	/// Overwrites the slot at writePos without advancing, so two calls before RecordNextFrame keep
	/// only the second one's values.
	/// </summary>
	public void Record(float gameTime, float deltaTime) {
		
		foreach(var obj in objects) {
			obj.position[writePos] = obj.transform.position;
			obj.rotation[writePos] = obj.transform.rotation;
			if (obj.spriteRenderer != null) {
				obj.spriteRendererActive[writePos] = obj.spriteRenderer.enabled;
			}
		}
		
		time[writePos] = gameTime;
		
		frameTime[writePos] = deltaTime;
		
	}
	
	public void RecordNextFrame() {
		writePos++;
		if (writePos == size) {
			writePos = 0;
			wrapped = true;
		}
		// The slot being entered may still hold a sound from the previous lap, so it is cleared
		// before any new RecordAudioClip call. Example with size 4: writePos 3 becomes 4, which
		// equals size, so it goes to 0 and wrapped is set.
		audio[writePos] = null;
	}
	
	public void PlaybackCurrentAudioFrame() {
		if (audio[readPos] != null) {
			audio[readPos].volume = audioVolume[readPos];
			audio[readPos].Play();
		}
	}
	
	public void PlaybackCurrentFrame() {
		
		foreach(var obj in objects) {
			obj.transform.position = obj.position[readPos];
			obj.transform.rotation = obj.rotation[readPos];
			if (obj.spriteRenderer != null) {
				obj.spriteRenderer.enabled = obj.spriteRendererActive[readPos];
			}
		}
		
	}
	
	public void PlaybackNormalize() {
		if (!wrapped) {
			// we never wrapped, the data is normalized already
			return;
		}
		
		var pos = writePos; // writePos would now point to oldest frame of recording
		
		foreach(var obj in objects) {
			
			var position = new Vector3[Defs.recordFrames];
			var rotation = new Quaternion[Defs.recordFrames];
			bool[] active = null;
			if (obj.spriteRenderer != null) {
				active = new bool[Defs.recordFrames];
			}
			
			// Unrolls the ring into fresh arrays: with size 4 and writePos 1, source slots 1, 2, 3
			// and 0 land at 0, 1, 2 and 3.
			for(int i = 0; i < size; i++) {
				position[i] = obj.position[(pos + i) % size];
				rotation[i] = obj.rotation[(pos + i) % size];
				if (obj.spriteRenderer != null) {
					active[i] = obj.spriteRendererActive[(pos+i) % size];
				}
			}
			
			obj.position = position;
			obj.rotation = rotation;
			if (obj.spriteRenderer != null) {
				obj.spriteRendererActive = active;
			}
		}
		
		var audioClips = new AudioSource[Defs.recordFrames];
		var audioVolumes = new float[Defs.recordFrames];
		var t = new float[Defs.recordFrames];
		var ft = new float[Defs.recordFrames];
		
		for(int i = 0; i < size; i++) {
			audioClips[i] = audio[((pos + i) % size)];
			audioVolumes[i] = audioVolume[((pos + i) % size)];
			t[i] = time[(pos + i) % size];
			ft[i] = frameTime[(pos + i) % size];
		}
		
		audio = audioClips;
		audioVolume = audioVolumes;
		time = t;
		frameTime = ft;
		
		// newest frame is now at the end of the buffer
		writePos = size - 1;	
	}
	
	public void PlaybackPrev() {
		// moves backward in time 1 recorded frame
		if (readPos > 0) {
			readPos--;
		}
		PlaybackCurrentFrame();
		PlaybackCurrentAudioFrame();
	}
	
	public void PlaybackStopAllAudioClips() {
		foreach(var audioSource in audioSources) {
			audioSource.Stop();
		}
	}
	
	public void PlaybackMuteAllAudioClips() {
		foreach(var audioSource in audioSources) {
			audioSource.volume = 0f;
		}
	}

	public bool PlaybackGetDelayOfFrame(out float nextTime) {
		// returns the recorded frame time of the current frame
		// true when at the "end" of record
		var lastOfRecord = false;
		nextTime = 0f;
		int nextFrame = -1;
		
		// These bounds match PlaybackNext: after a wrap the last frame is writePos, otherwise it
		// is writePos-1. nextTime is set only when a next frame exists.
		if (wrapped) {
			if (readPos < writePos) {
				nextFrame = readPos+1;
			} else {
				lastOfRecord = true;
			}
		} else {
			if (readPos < writePos-1) {
				nextFrame = readPos+1;
			} else {
				lastOfRecord = true;
			}		
		}
		if (lastOfRecord) {
			return true;
		}
		
		nextTime = frameTime[readPos];

		return false;
	}
	
	public bool PlaybackNext(bool autoPlayback = false) {
		// moves forward in time 1 recorded frame
		// return true if it was the last frame and cannot move further
		bool lastOfRecord = false;
		
		if (wrapped) {
			if (readPos < writePos) {
				readPos++;
			} else {
				lastOfRecord = true;
			}
		} else {
			if (readPos < writePos-1) {
				readPos++;
			} else {
				lastOfRecord = true;
			}
		}
		
		// The current frame is reapplied even when readPos did not move, and sound plays only when
		// autoPlayback is set, so manual stepping stays silent.
		PlaybackCurrentFrame();
		
		if (autoPlayback) {
			PlaybackCurrentAudioFrame();
		}

		return lastOfRecord;
	}
	
	public float PlaybackGameTime() {
		return time[readPos];
	}
	
	public float PlaybackGameTime(int frame) {
		return time[frame];
	}
	
	public void PlaybackRewind() {
		// rewinds recording to the beginning
		readPos = 0;
		PlaybackCurrentFrame();
		PlaybackCurrentAudioFrame();
	}
	
	public void PlaybackSeek(int position) {
		// This clamps only the upper bound, to the last recorded frame, so a negative position is
		// passed straight through.
		if (position > PlaybackSize()) {
			position = PlaybackSize();
		}
		readPos = position;
		PlaybackCurrentFrame();
	}

	public int PlaybackPosition() {
		return readPos;
	}

	public int PlaybackSize() {
		// The last valid index. This assumes the buffer has been normalized (newest frame at
		// writePos) or has never wrapped, and an empty recording gives 0.
		var size = wrapped ? writePos : writePos - 1;
		if (size < 0) {
			size = 0;
		}
		return size;
	}
	
	public int RecordSize() {
		var size = 0;
		if (!wrapped) {
			// Example: unwrapped with writePos 5, this returns 4; once wrapped, it returns the
			// full ring length whatever writePos is.
			size = writePos - 1;
		} else {
			size = this.size;
		}
		if (size < 0) {
			size = 0;
		}
		return size;
	}
	
	public void SaveObjects() {
		foreach(var obj in objects) {
			obj.savedPosition = obj.transform.position;
			obj.savedRotation = obj.transform.rotation;
			// Velocities are saved only when SavePhysics is set and a Rigidbody is attached;
			// otherwise only position and rotation are kept.
			if ((obj.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0 && obj.transform.GetComponent<Rigidbody>()) {
				obj.savedPhysicsAngularVelocity = obj.transform.GetComponent<Rigidbody>().angularVelocity;
				obj.savedPhysicsVelocity = obj.transform.GetComponent<Rigidbody>().velocity;
			}
		}
	}

	public void RestoreObjects() {
		foreach(var obj in objects) {
			obj.transform.position = obj.savedPosition;
			obj.transform.rotation = obj.savedRotation;
			if ((obj.recordFlags & RecordObject.RecordFlags.SavePhysics) != 0 && obj.transform.GetComponent<Rigidbody>()) {
				obj.transform.GetComponent<Rigidbody>().angularVelocity = obj.savedPhysicsAngularVelocity;
				obj.transform.GetComponent<Rigidbody>().velocity = obj.savedPhysicsVelocity;
			}
		}
	}
			
}
