// Plain stand-in for the Google Play expansion-file (OBB) downloader plug-in: finds the main
// expansion file in a folder; it downloads nothing.
using System;
using System.IO;

public static class GooglePlayDownloader
{
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (expansionFilePath == null || !Directory.Exists(expansionFilePath))
			return null;
		string[] files = Directory.GetFiles(expansionFilePath, "main.*.obb");
		if (files.Length == 0)
			return null;
		Array.Sort(files, StringComparer.Ordinal);
		return files[0];
	}
}
