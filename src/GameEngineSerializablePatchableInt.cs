using System;

/// <summary>
/// An int set in the asset that the downloaded patch can override at patchKey.
/// </summary>
[Serializable]
public class GameEngineSerializablePatchableInt
{
	public int defaultValue;
	public string patchKey;

	public int value
	{
		get
		{
			if (string.IsNullOrEmpty(patchKey))
			{
				return defaultValue;
			}
			return GameEngineSingleton<GameEnginePatch>.Instance.plist.getInt(patchKey, defaultValue);
		}
	}
}
