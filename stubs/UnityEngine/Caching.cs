// Plain stand-in for part of the Unity engine: Caching, the download cache that
// WWW.LoadFromCacheOrDownload fills.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		internal static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();

		/// <summary>Empties the cache; true when done.</summary>
		public static bool CleanCache()
		{
			lock (cache)
			{
				cache.Clear();
			}
			return true;
		}
	}
}
