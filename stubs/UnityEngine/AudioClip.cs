// Plain stand-in for part of the Unity engine: AudioClip. There is no sound data; a clip has a
// name and a length (0 unless set, e.g. by a test).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		protected AudioClip() { }

		/// <summary>Length in seconds; 0 means unknown, and a source playing it plays until stopped.</summary>
		public float length { get; set; }
	}
}
