// Plain stand-in for part of the Unity engine: WWW, the simple download class. file:// URLs are
// read from disk at once; http:// and https:// URLs are fetched with a real GET on a background
// task (10 s timeout). A coroutine that yields a WWW waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		volatile bool done;
		byte[] data;
		string errorText;
		readonly string cacheKey;

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public override bool keepWaiting { get { return !done; } }

		/// <summary>Null on success, else what went wrong (for HTTP, the status, e.g. "404 Not Found").</summary>
		public string error { get { return done ? errorText : null; } }

		/// <summary>The downloaded data (an HTTP error's body too); empty until done.</summary>
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

		/// <summary>The data as UTF-8 text, without a byte order mark.</summary>
		public string text
		{
			get
			{
				byte[] b = bytes;
				int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, start, b.Length - start);
			}
		}

		/// <summary>
		/// A new texture decoded from the data each time; data that is not a PNG or JPG gives an
		/// 8x8 blank texture (Unity shows a question mark there).
		/// </summary>
		public Texture2D texture
		{
			get
			{
				Texture2D result = new Texture2D(2, 2);
				if (!result.LoadImage(bytes))
				{
					result.Resize(8, 8);
				}
				return result;
			}
		}

		public WWW(string url) : this(url, null) { }

		WWW(string url, string cacheKey)
		{
			this.url = url;
			this.cacheKey = cacheKey;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				ReadFile();
			}
			else if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
			{
				Task.Run(Download);
			}
			else
			{
				Finish(null, "Unsupported URL: " + url);
			}
		}

		/// <summary>
		/// The data of url at that version from the cache (see Caching) when it is there, else
		/// downloaded and, on success, cached.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string key = url + "#" + version;
			byte[] cached;
			lock (Caching.cache)
			{
				Caching.cache.TryGetValue(key, out cached);
			}
			if (cached != null)
			{
				WWW fromCache = new WWW(null, null);
				fromCache.url = url;
				fromCache.Finish(cached, null);
				return fromCache;
			}
			return new WWW(url, key);
		}

		void ReadFile()
		{
			string path;
			try
			{
				path = new Uri(url).LocalPath;
			}
			catch (UriFormatException e)
			{
				Finish(null, e.Message);
				return;
			}
			if (!File.Exists(path))
			{
				Finish(null, "Couldn't open file " + path);
				return;
			}
			try
			{
				Finish(File.ReadAllBytes(path), null);
			}
			catch (Exception e)
			{
				Finish(null, e.Message);
			}
		}

		async Task Download()
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					Finish(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (TaskCanceledException)
			{
				Finish(null, "Request timeout");
			}
			catch (Exception e)
			{
				Finish(null, e.InnerException != null ? e.InnerException.Message : e.Message);
			}
		}

		/// <summary>Releases the request's data; the stand-in has no native resources beyond it.</summary>
		public void Dispose()
		{
			data = null;
		}

		void Finish(byte[] result, string failure)
		{
			data = result;
			errorText = failure;
			if (failure == null && cacheKey != null)
			{
				lock (Caching.cache)
				{
					Caching.cache[cacheKey] = result;
				}
			}
			done = true;
		}
	}
}
