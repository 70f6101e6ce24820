using System;

/// <summary>
/// A bool set in the asset that the downloaded patch can override at patchKey.
/// </summary>
[Serializable]
public class GameEngineSerializablePatchableBool
{
	public bool defaultValue;
	public string patchKey;

	public bool value
	{
		get
		{
			if (string.IsNullOrEmpty(patchKey))
			{
				return defaultValue;
			}
			return GameEngineSingleton<GameEnginePatch>.Instance.plist.getBool(patchKey, defaultValue);
		}
	}
}
