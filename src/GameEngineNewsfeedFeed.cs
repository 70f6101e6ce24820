using UnityEngine;

/// <summary>
/// One newsfeed campaign from the app config: its link and its images for both orientations.
/// </summary>
public class GameEngineNewsfeedFeed
{
	public bool isEnabled;
	public string name;
	public string linkUrl;
	public string linkAnalyticsUrl;
	public string imageUrlLandscape;
	public string imageUrlPortrait;
	public string imageLocalFileNameLandscape;
	public string imageLocalFileNamePortrait;
	public string imageLocalFilePathLandscape;
	public string imageLocalFilePathPortrait;
	public Texture2D imageTextureLandscape;
	public Texture2D imageTexturePortrait;
}
