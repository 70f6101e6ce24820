/*
 * Holds one team's data as a ScriptableObject asset: identity, strength values, two kit colour
 * sets and league standings. Its video-unlock methods share a per-team counter in
 * GameEngineStorage's plist, keyed by "WatchedVideos_" plus nameShort. IncWatchedVideos adds to
 * that counter and the other methods compare it with the patchable requirement values.
 * GetVideosToWatchLeft picks the requirement by the install type that storage recorded.
 */
using System;
using UnityEngine;

[Serializable]
public class TeamDefinition : ScriptableObject
{
  public int                              no;                   // starting from 0 and higher --> no need for real counting

  public string                           nameTeam;
  public string                           nameShort;
  public Sprite                           logo;
  public bool                             isWoman;
  public int                              goal;
  public int                              defense;              //defense ist die stärke (high: schwer zu schießen) des torwartes - siehe TeamAttribute
  public int                              offense;              //offense ist die stärke des feldspielers - siehe PlayerAttribute;
  public int                              correction;           // DES IST DER BASISWERT FÜR SIEG UND NIEDERLAGE
  public int                              winFactor;

  public Color                            colShirt1;
  public Color                            colPants1;
  public Color                            colSocks1;
  public Color                            colShirt2;
  public Color                            colPants2;
  public Color                            colSocks2;

  public int                              points;               // points in bundesliga
  public int                              games;                // all team games
  public int                              won;                  // won games
  public int                              lost;                 // lost games
  public int                              draws;                // draw games
  public int                              rankRelative;         // starting from 0 relative rank in bundesliga mode


	/// <summary>
	/// Requirement counts and lock flags are patchable wrappers read through .value.
	/// </summary>
	public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenFree = new GameEngineSerializablePatchableInt();
	public GameEngineSerializablePatchableInt requiredVideosToUnlockWhenPaid = new GameEngineSerializablePatchableInt();
	public GameEngineSerializablePatchableBool videoLockedForQuickGame = new GameEngineSerializablePatchableBool();
	public GameEngineSerializablePatchableBool videoLockedForSeason = new GameEngineSerializablePatchableBool();


	public bool RequiresVideoWatchToUnlock(bool seasonMode, bool quickGameMode)
	{
		// Always uses the free-install count, whatever the install type. Example: need 3 and
		// watched 2 gives true; watched 3 gives false.
		int numVideosNeeded = requiredVideosToUnlockWhenFree.value;

			// Check quick game party
			if(quickGameMode)
			{
				// In quick-game mode a team not flagged as video-locked is unlocked at once,
				// before the counter is read.
				if(!videoLockedForQuickGame.value)
					return false;
			}

		Debug.Log("+++ TeamDefinition num: " + numVideosNeeded);
		Debug.Log ("+++ TeamDefinition n: " + GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + nameShort, 0));
		// A missing key reads as 0, so a team starts with zero watched videos. Because the key
		// uses nameShort, two teams with the same short name share one counter, and renaming a
		// team starts it over at zero.
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + nameShort, 0) < numVideosNeeded;
	}

	public int GetWatchedVideos()
	{
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("WatchedVideos_" + nameShort, 0);
	}

	public int GetVideosToWatchLeft()
	{
		int numVideosNeeded = requiredVideosToUnlockWhenPaid.value;
		// Free installs use the free count, and every other install type uses the paid count.
		if(GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE)
			numVideosNeeded = requiredVideosToUnlockWhenFree.value;

		// A requirement of zero or less means no videos are needed.
		if(numVideosNeeded <= 0)
			return 0;

		int l = numVideosNeeded - GetWatchedVideos();
		// Clamped so extra watches never give a negative result. Example: need 5 and watched 2
		// gives 3; watched 7 gives 0.
		if(l < 0) l = 0;

		return l;
	}

	public void IncWatchedVideos()
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.addInt("WatchedVideos_" + nameShort, 1);
	}

	public void CalcAlternativeColor1(ref Color pants, ref Color shirt, ref Color socks)
	{
		// Assigns crosswise: pants gets the first shirt colour and shirt gets the first pants
		// colour, while socks map directly.
		pants = colShirt1;
		shirt = colPants1;
		socks = colSocks1;
	}

	public void CalcAlternativeColor2(ref Color pants, ref Color shirt, ref Color socks)
	{
		pants = colShirt2;
		shirt = colPants2;
		socks = colSocks2;
	}
}
