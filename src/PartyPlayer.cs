using UnityEngine;

/// <summary>
/// One of the four party mode players. Every value lives in storage under the player's index, so
/// results survive between games and app starts.
/// </summary>
public class PartyPlayer
{
	public readonly int index;

	public PartyPlayer(int index)
	{
		this.index = index;
	}

	GameEnginePropertyList plist
	{
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
	}

	string Key(string name)
	{
		return "PartyPlayer" + index + "." + name;
	}

	int GetInt(string name)
	{
		return plist.getInt(Key(name), 0);
	}

	void SetInt(string name, int value)
	{
		plist.setInt(Key(name), value);
	}

	public string playerName
	{
		get { return plist.getString(Key("Name"), "PLAYER " + (index + 1)); }
		set { plist.setString(Key("Name"), value); }
	}

	public bool isEnabled
	{
		get { return plist.getBool(Key("Enabled"), false); }
		set { plist.setBool(Key("Enabled"), value); }
	}

	public bool toPlay
	{
		get { return plist.getBool(Key("ToPlay"), true); }
		set { plist.setBool(Key("ToPlay"), value); }
	}

	public int lastRoundPlayed { get { return GetInt("LastRoundPlayed"); } set { SetInt("LastRoundPlayed", value); } }
	public int wonRounds { get { return GetInt("WonRounds"); } set { SetInt("WonRounds", value); } }
	public int lostRounds { get { return GetInt("LostRounds"); } set { SetInt("LostRounds", value); } }
	public int goalsSelfRound { get { return GetInt("GoalsSelfRound"); } set { SetInt("GoalsSelfRound", value); } }
	public int goalsOtherRound { get { return GetInt("GoalsOtherRound"); } set { SetInt("GoalsOtherRound", value); } }
	public int goalsSelfTotal { get { return GetInt("GoalsSelfTotal"); } set { SetInt("GoalsSelfTotal", value); } }
	public int goalsOtherTotal { get { return GetInt("GoalsOtherTotal"); } set { SetInt("GoalsOtherTotal", value); } }

	/// <summary>
	/// Clears the results; the name and whether the player takes part are kept.
	/// </summary>
	public void Reset()
	{
		lastRoundPlayed = 0;
		wonRounds = 0;
		lostRounds = 0;
		goalsSelfRound = 0;
		goalsOtherRound = 0;
		goalsSelfTotal = 0;
		goalsOtherTotal = 0;
		toPlay = true;
	}
}
