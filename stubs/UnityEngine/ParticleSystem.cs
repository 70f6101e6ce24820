// Plain stand-in for part of the Unity engine: ParticleSystem. No particles are made; it keeps
// its play state.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }
	}
}
