// Plain stand-in for part of the Unity engine: Avatar, an Animator's bone mapping. It holds no data.
namespace UnityEngine
{
	public class Avatar : Object
	{
		protected Avatar() { }
	}
}
