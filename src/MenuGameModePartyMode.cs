/*
 * Runs a party mode in which enabled players take turns, each playing one match per round with a
 * stored pair of teams and seasons, and progress is kept in the engine's plist storage. On every
 * open, InitializeStorage reloads the round, the last starter and the clear flag, then picks whose
 * turn it is. Either an info panel or an overview of teams and per-player results is then shown.
 * SelectNextPlayer hands the turn on and, once every enabled player has played, starts a new round
 * and awards won and lost rounds. OnStartClicked records the turn, saves and launches the match,
 * while SimulateWin records random scores instead.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class MenuGameModePartyMode : Menu
{
	MenuManager menuManager;
	public MenuGameModeQuickGame menuQuickGameMode;
	public Menu menuGameModeSelect;
	public Menu menuSelectSide;
	[HideInInspector]
	public TeamDefinition leftTeamSelected;
	[HideInInspector]
	public TeamDefinition rightTeamSelected;
	[HideInInspector]
	public SeasonDefinition leftSeasonSelected;
	[HideInInspector]
	public SeasonDefinition rightSeasonSelected;
	public GameObject panelInfo;
	public GameObject panelOverview;
	public Button buttonConfigure;
	public Button buttonNext;
	public Text buttonNextLabel;
	public PartyModePlayer[] players;
	public Text labelNotConfigured;
	public GameObject panelConfiguration;
	public Text buttonConfigureLabel;
	public Button buttonReset;
	public Text leftTeamName;
	public Text rightTeamName;
	public Image leftTeamLogo;
	public Image rightTeamLogo;
	public Text labelGamesPlayed;
	public Text labelLeader;
	public Text labelLoser;
	/// <summary>
	/// One-based round counter, read with default 1. A player has played this round when their
	/// lastRoundPlayed equals it and is still due when it is lower.
	/// </summary>
	int currentRound;
	/// <summary>
	/// Index into players of the last player whose match was started, or -1 when none is stored.
	/// </summary>
	int lastPlayedPlayer;
	/// <summary>
	/// The player whose turn it is, or null when no enabled player is due or fewer than two are
	/// enabled.
	/// </summary>
	public PartyModePlayer activePlayer;
	/// <summary>
	/// Set once a round completes; the next start zeroes every player's round goals before play.
	/// Stored under "PartyMode_ClearRoundOnStart", so it outlasts a restart.
	/// </summary>
	public bool clearRoundOnStart;
	public Dialog prefabDialog;

	public override void Awake()
	{
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	/// <summary>
	/// Reloads turn state from storage, dropping any in-memory choice. When a last starter is
	/// stored, the search begins from that player, and SelectNextPlayer moves past them once they
	/// have played this round; otherwise the lowest-index due player is taken.
	/// </summary>
	void InitializeStorage()
	{
		activePlayer = null;	
		currentRound = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_CurrentRound", 1);
		lastPlayedPlayer = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_LastPlayedPlayer", -1);
		clearRoundOnStart = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("PartyMode_ClearRoundOnStart", false);

		if(lastPlayedPlayer != -1)
		{
			// The stored index is used directly, so it must stay within the players array.
			activePlayer = players[lastPlayedPlayer];
			SelectNextPlayer();
		}
		else
		{
			SelectFirstPlayer();
		}
	}

	/// <summary>
	/// Walks the players circularly from the one after index, wrapping to 0, and returns the first
	/// enabled player still due this round. Reaching index again yields -1, so the starting player
	/// is never returned. Example with 4 players and index 2: it checks 3, then 0, then 1, and
	/// stops at 2.
	/// </summary>
	int FindNextPlayer(int index)
	{	
		int source = index;
		for(;;)
		{
			index++;

			if(index >= players.Length)
			{
				index = 0;
			}

			if(index == source)
			{
				// Not possible
				return -1;
			}
			else
			{
				if(players[index].player.isEnabled && players[index].player.lastRoundPlayed < currentRound)
				{
					return index;
				}
			}
		}
	}

	/// <summary>
	/// True when no enabled player is still due. Disabled players are ignored, so with none enabled
	/// it returns true.
	/// </summary>
	bool IsRoundComplete()
	{
		foreach(PartyModePlayer p in players)
		{
			if (p.player.isEnabled && p.player.lastRoundPlayed < currentRound)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Picks the lowest-index enabled player still due, or null when there is none.
	/// </summary>
	void SelectFirstPlayer()
	{
		foreach(PartyModePlayer p in players)
		{
			if (p.player.isEnabled && p.player.lastRoundPlayed < currentRound)
			{
				activePlayer = p;
				return;
			}
		}
		
		activePlayer = null;
	}

	int CountPlayersActive()
	{
		int count = 0;
		foreach(PartyModePlayer p in players)
		{
			if(p.player.isEnabled)
			{
				count++;
			}
		}		
		return count;
	}

	/// <summary>
	/// The turn only moves while two or more players are enabled and the active player has either
	/// finished this round or been disabled; otherwise the current choice stands.
	/// </summary>
	void SelectNextPlayer()
	{
		if(activePlayer != null && CountPlayersActive() > 1)
		{
			if(activePlayer.player.lastRoundPlayed == currentRound || !activePlayer.player.isEnabled)
			{
				int nextPlayer = FindNextPlayer(activePlayer.index);

				// -1 means no other player is due. The round only advances if IsRoundComplete
				// agrees, and otherwise the active player is kept.
				if(nextPlayer == -1)
				{
					// Check if round is complete and if so, select first
					if(IsRoundComplete())
					{
						// The new round number and the clear flag are stored together, so a
						// restart still shows the finished round and zeroes it on the next start.
						currentRound++;
						GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("PartyMode_CurrentRound", currentRound);
						GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("PartyMode_ClearRoundOnStart", true);

						// The worst rank is taken once, before any counters change, from round
						// goals that still hold the finished round. Example: round ranks 1, 2 and
						// 3 give worst 3, so the rank-1 player gains a won round and the rank-3
						// player a lost round.
						int worstRank = GetWorstRankInRound();
						
						foreach(PartyModePlayer p in players)
						{
							if(GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player) == 1)
							{
								p.player.wonRounds = p.player.wonRounds + 1;
							}
							
							// Only worst counts as loosing if it's not also the best
							if(worstRank != 1 && GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player) == worstRank)
							{
								p.player.lostRounds = p.player.lostRounds + 1;
							}	

							clearRoundOnStart = true;
						}	
						
						UpdateStats();

						// Every lastRoundPlayed is now below the incremented round, so the first
						// enabled player by index starts the new round.
						SelectFirstPlayer();
					}
				}
				else
				{
					activePlayer = players[nextPlayer];
				}
			}
		}		

		// Fallback when there was no active player or the search left none.
		if(activePlayer == null)
		{
			SelectFirstPlayer();
		}
		
		// No valid selection
		if(CountPlayersActive() < 2)
		{
			activePlayer = null;
		}
	}

	/// <summary>
	/// Storage and the configuration are re-read on every open. The info panel appears until both
	/// teams and both seasons resolve, and Validate runs last because it reads which panel is
	/// active.
	/// </summary>
	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		
		InitializeStorage();
		if(!IsConfigurationValid())
		{
			ShowPanelInfo();
		}
		else
		{
			ShowPanelOverview();
		}	
		
		Validate();
	}

	/// <summary>
	/// Focus goes to START on the info panel, otherwise to CONFIGURE, but START wins whenever it is
	/// interactable.
	/// </summary>
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();

		if(panelInfo.activeSelf)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		}
		else
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonConfigure.gameObject;
		}
	
		if(buttonNext.interactable)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		}
	}

	/// <summary>
	/// Besides returning a result, this refreshes the four selected fields from storage, looking
	/// them up with null and -1 when keys are absent. A team that still needs a video watch to
	/// unlock is dropped, which makes the configuration invalid. UpdateConfiguration relies on
	/// these fields having just been filled.
	/// </summary>
	public bool IsConfigurationValid()
	{
		leftSeasonSelected = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("PartyMode_LeftSeason", null));
		rightSeasonSelected = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("PartyMode_RightSeason", null));

		leftTeamSelected = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_LeftTeam", -1));
		rightTeamSelected = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("PartyMode_RightTeam", -1));

		if(leftTeamSelected != null && leftTeamSelected.RequiresVideoWatchToUnlock(false, true))
		{
			leftTeamSelected = null;
		}

		if(rightTeamSelected != null && rightTeamSelected.RequiresVideoWatchToUnlock(false, true))
		{
			rightTeamSelected = null;
		}

		if(leftSeasonSelected == null || rightSeasonSelected == null || leftTeamSelected == null || rightTeamSelected == null)
		{
			return false;
		}

		return true;
	}

	public bool IsPlayerConfigurationValid()
	{
		if(CountPlayersActive() < 2)
		{
			return false;
		}

		return true;
	}

	public void ShowPanelInfo()
	{
		panelInfo.SetActive(true);
		panelOverview.SetActive(false);

		buttonNext.gameObject.SetActive(true);
		buttonNextLabel.text = "START";
		
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
	}

	/// <summary>
	/// Returns the largest round rank among enabled players, starting from 1. Example: round ranks
	/// 1, 2 and 2 give 2, and with no enabled players it returns 1.
	/// </summary>
	public int GetWorstRankInRound()
	{
		int result = 1;
		foreach(PartyModePlayer p in players)
		{
			if(!p.player.isEnabled)
			{
				continue;
			}

			if(GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player) > result)
			{
				result = GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player);
			}						
		}
		return result;
	}

	/// <summary>
	/// Every row is first reset to blank, dimmed and non-interactive. Rows are filled in only when
	/// the team configuration is valid, so without it no player can be toggled.
	/// </summary>
	public void UpdatePlayers()
	{
		foreach(PartyModePlayer p in players)
		{
			p.inputName.text = p.player.playerName;
			p.labelRank.text = string.Empty;
			p.labelRankRound.text = string.Empty;

			p.labelGoals.text = string.Empty;
			p.labelGoalsRound.text = string.Empty;

			p.labelEnable.text = string.Empty;
			p.imageBackground.color = new Color(1, 1, 1, 0.3f);
			p.canvasGroupContent.alpha = 0.5f;
			p.buttonState.interactable = false;
			p.buttonNext.gameObject.SetActive(false);

			p.imageTrophy.gameObject.SetActive(false);
			p.imageTrophyLoser.gameObject.SetActive(false);
		}

		if(IsConfigurationValid())
		{
			foreach(PartyModePlayer p in players)
			{
				p.buttonState.interactable = true;

				if(p.player.isEnabled)
				{
					p.imageBackground.color = new Color(1, 1, 1, 1f);
					p.canvasGroupContent.alpha = 1;					
					p.labelEnable.text = "DISABLE";		
					
					p.labelGoalsRound.gameObject.SetActive(true);

					int rank = GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingTotal(p.player);
					// A total rank outside 1 to 4 leaves the label blank from the reset above.
					switch(rank)
					{
					case 1: p.labelRank.text = "1st"; break;
					case 2: p.labelRank.text = "2nd"; break;
					case 3: p.labelRank.text = "3rd"; break;
					case 4: p.labelRank.text = "4th"; break;
					}	

					// A player who has never played, whose lastRoundPlayed is 0, shows no total
					// rank.
					if(p.player.lastRoundPlayed == 0)
					{
						p.labelRank.text = string.Empty;
					}

					rank = GameEngineSingleton<PlayerProfile>.Instance.ComputeRankingRound(p.player);
					switch(rank)
					{
					case 1: p.labelRankRound.text = "1st"; break;
					case 2: p.labelRankRound.text = "2nd"; break;
					case 3: p.labelRankRound.text = "3rd"; break;
					case 4: p.labelRankRound.text = "4th"; break;
					}						

					// Players still due this round show no round rank or score. The exception is
					// while clearRoundOnStart is set, when the rows keep showing the finished
					// round's results.
					if(p.player.lastRoundPlayed < currentRound && !clearRoundOnStart)
					{
						p.labelRankRound.text = string.Empty;
						p.labelGoalsRound.gameObject.SetActive(false);
					}

					p.imageLoserRound.gameObject.SetActive(false);
					p.imageWinnerRound.gameObject.SetActive(false);
					// Winner and loser markers appear only while the finished round is on display.
					// The rank compared here is the round rank from just above.
					if(clearRoundOnStart)
					{
						// As with the trophies, the worst is no loser when it is also the best.
						if(rank != 1 && rank == GetWorstRankInRound())
						{
							p.imageLoserRound.gameObject.SetActive(true);
						}
						else if(rank == 1)
						{
							p.imageWinnerRound.gameObject.SetActive(true);
						}
					}

					p.labelGoals.text = "Total  " + p.player.goalsSelfTotal + " : " + p.player.goalsOtherTotal;
					p.labelGoalsRound.text = string.Empty + p.player.goalsSelfRound + " : " + p.player.goalsOtherRound + string.Empty;

					// Labels by state: WAITING if played this round; otherwise SELECT for any
					// other due player, and NEXT with a green background for the active one.
					if(p.player.lastRoundPlayed == currentRound)
					{
						p.buttonNext.gameObject.SetActive(true);
						p.labelNext.text = "WAITING";
					}
					else if(p != activePlayer)
					{
						p.buttonNext.gameObject.SetActive(true);
						p.labelNext.text = "SELECT";
					}
					else if(p == activePlayer)
					{
						p.buttonNext.gameObject.SetActive(true);
						p.labelNext.text = "NEXT";
						p.imageBackground.color = new Color(0, 1, 0, 1);
					}

					if(p.player.wonRounds > 0)
					{
						p.imageTrophy.gameObject.SetActive(true);
						p.labelTrophy.text = string.Empty + p.player.wonRounds;
					}

					if(p.player.lostRounds > 0)
					{
						p.imageTrophyLoser.gameObject.SetActive(true);
						p.labelTrophyLoser.text = string.Empty + p.player.lostRounds;
					}
				}
				else
				{
					p.labelEnable.text = "ENABLE";		
				}
			}
		}
	}

	/// <summary>
	/// Toggles a player's enabled state and restores the focused object saved beforehand, because
	/// the refresh below may change focus. Disabling the active player passes the turn on, and a
	/// null active player gets another selection attempt, such as after a second player is enabled.
	/// </summary>
	public void OnPlayerStateChanged(int index)
	{
		GameObject selectedObject = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;		
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		players[index].player.isEnabled = !players[index].player.isEnabled;

		// Verify active player
		if(players[index] == activePlayer)
		{
			if(!players[index].player.isEnabled)
			{
				SelectNextPlayer();
			}
		}

		if(activePlayer == null)
		{
			SelectNextPlayer();
		}

		UpdatePlayers();
		Validate();

		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectedObject;
	}

	/// <summary>
	/// Lets a due, enabled player take the turn; clicks on disabled players or ones who already
	/// played this round only refresh the display.
	/// </summary>
	public void OnPlayerNextClicked(int index)
	{
		GameObject selectedObject = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;		
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		if(players[index].player.isEnabled && players[index].player.lastRoundPlayed < currentRound)
		{
			activePlayer = players[index];
		}

		UpdatePlayers();
		Validate();

		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectedObject;
	}

	/// <summary>
	/// Must follow IsConfigurationValid, since the valid branch reads the team fields it has just
	/// set.
	/// </summary>
	public void UpdateConfiguration()
	{
		if(!IsConfigurationValid())
		{
			labelNotConfigured.gameObject.SetActive(true);
			panelConfiguration.SetActive(false);
			buttonConfigureLabel.text = "CONFIGURE";
			buttonReset.gameObject.SetActive(false);
		}
		else
		{
			labelNotConfigured.gameObject.SetActive(false);
			panelConfiguration.SetActive(true);
			buttonConfigureLabel.text = "CHANGE";		
			buttonReset.gameObject.SetActive(true);

			leftTeamName.text = leftTeamSelected.nameTeam;
			rightTeamName.text = rightTeamSelected.nameTeam;

			leftTeamLogo.sprite = leftTeamSelected.logo;
			rightTeamLogo.sprite = rightTeamSelected.logo;
		}
	}

	/// <summary>
	/// Shows only the round number; the leader and loser labels are always cleared.
	/// </summary>
	public void UpdateStats()
	{		
		labelGamesPlayed.text = "Round " + currentRound;
		labelLeader.text = string.Empty;
		labelLoser.text = string.Empty;
	}

	public void ShowPanelOverview()
	{
		panelInfo.SetActive(false);
		panelOverview.SetActive(true);

		buttonNextLabel.text = "START";

		UpdateConfiguration();
		UpdateStats();
		UpdatePlayers();

		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonConfigure.gameObject;		
	}

	public void OnConfigureClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.ShowMenu(menuQuickGameMode, true, -1);	
	}

	/// <summary>
	/// Opens a confirmation dialog whose right button calls OnResetConfirm; cancelling changes
	/// nothing.
	/// </summary>
	public void OnResetClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		Dialog dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();		
		dialog.labelHeader.text = "RESET STATS";
		dialog.labelButtonLeft.text = "Cancel";
		dialog.labelButtonRight.text = "Reset";
		dialog.labelTitle.text = "Please confirm that you want to reset the stats!";
		dialog.labelText.text = string.Empty;
		dialog.onRightButton = OnResetConfirm;
		dialog.initialSelectedGameObject = dialog.panelButtonRight;
		menuManager.PushMenu(dialog);	
	}

	/// <summary>
	/// Removing the three keys makes InitializeStorage fall back to round 1, no last starter and no
	/// clear flag. Each player's own Reset is called, while the stored teams and seasons are kept.
	/// </summary>
	public void OnResetConfirm()
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.Remove("PartyMode_CurrentRound");
		GameEngineSingleton<GameEngineStorage>.Instance.plist.Remove("PartyMode_LastPlayedPlayer");
		GameEngineSingleton<GameEngineStorage>.Instance.plist.Remove("PartyMode_ClearRoundOnStart");

		foreach(PartyModePlayer p in players)
		{
			p.player.Reset();
		}

		clearRoundOnStart = false;

		InitializeStorage();
		ShowPanelOverview();
		Validate();
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.ShowMenu(menuGameModeSelect, true, -1);	
	}

	/// <summary>
	/// From the info panel, the first press only switches to the overview. Otherwise the match
	/// starts only under the same three checks Validate uses.
	/// </summary>
	public void OnStartClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		if(panelInfo.activeSelf)
		{
			ShowPanelOverview();
		}
		else if(IsConfigurationValid() && IsPlayerConfigurationValid() && activePlayer != null)
		{
			GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = leftTeamSelected;
			GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 = rightTeamSelected;
			GameEngineSingleton<PlayerProfile>.Instance.demo = false;

			// The match is told to come back to this menu, identified by its object name.
			GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = this.name;
			GameEngineSingleton<PlayerProfile>.Instance.homeMatch = true;
			GameEngineSingleton<PlayerProfile>.Instance.partyPlayer = activePlayer.player;
			GameEngineSingleton<PlayerProfile>.Instance.LoadGameOptionsForCurrentGameMode();

			// Update storage with active player and current round
			activePlayer.player.lastRoundPlayed = currentRound;

			// Stored so the next InitializeStorage starts the search from this player and moves
			// past them.
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("PartyMode_LastPlayedPlayer", activePlayer.index);

			// Round goals are zeroed at the first start after a round ends, so the finished
			// round's results stay visible until then.
			if(clearRoundOnStart)
			{
				foreach(PartyModePlayer p in players)
				{
					p.player.goalsSelfRound = 0;
					p.player.goalsOtherRound = 0;
					p.player.toPlay = true;
				}
			}

			clearRoundOnStart = false;
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("PartyMode_ClearRoundOnStart", false);

			GameEngineSingleton<GameEngineStorage>.Instance.Save();
			activePlayer.player.toPlay = false;

			// Always player 1, AI brains will do the rest :)
			GameEngineSingleton<PlayerProfile>.Instance.players = 1;			
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[0] = Game.Team.Team1;
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[1] = Game.Team.NotSet;
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[2] = Game.Team.NotSet;
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[3] = Game.Team.NotSet;

			// With two or more controllers, a side selection menu comes first; otherwise the game
			// starts from the current menu.
			if(GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount() >= 2)
			{
				menuManager.ShowMenu(menuSelectSide, true, -1);
			}
			else
			{
				menuManager.StartGame(menuManager.CurrentMenu);
			}
		}
	}

	/// <summary>
	/// START is enabled on the info panel, and on the overview only when both teams resolve, two or
	/// more players are enabled and someone holds the turn.
	/// </summary>
	public void Validate()
	{
		buttonNext.interactable = false;

		if(panelInfo.activeSelf)
		{
			buttonNext.interactable = true;
			return;
		}

		if(IsConfigurationValid() && IsPlayerConfigurationValid() && activePlayer != null)
		{
			buttonNext.interactable = true;
			return;
		}
	}

	/// <summary>
	/// Does the same turn bookkeeping as OnStartClicked without launching a match. It adds random
	/// goals to the active player's round and total scores, saves, and reloads as OnMenuOpen does,
	/// so the turn then moves on.
	/// </summary>
	public void SimulateWin()
	{
		if(activePlayer == null)
		{
			return;
		}
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		if(clearRoundOnStart)
		{
			foreach(PartyModePlayer p in players)
			{
				p.player.goalsSelfRound = 0;
				p.player.goalsOtherRound = 0;
				p.player.toPlay = true;
			}
		}
		clearRoundOnStart = false;
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("PartyMode_ClearRoundOnStart", false);
		activePlayer.player.toPlay = false;

		// Update storage with active player and current round
		activePlayer.player.lastRoundPlayed = currentRound;
		
		// The integer Random.Range excludes its upper bound, so each score is from 0 to 4.
		int randomValueSelf = UnityEngine.Random.Range(0, 5);
		int randomValueOther = UnityEngine.Random.Range(0, 5);

		activePlayer.player.goalsSelfRound = activePlayer.player.goalsSelfRound + randomValueSelf;
		activePlayer.player.goalsOtherRound = activePlayer.player.goalsOtherRound + randomValueOther;

		activePlayer.player.goalsSelfTotal = activePlayer.player.goalsSelfTotal + randomValueSelf;
		activePlayer.player.goalsOtherTotal = activePlayer.player.goalsOtherTotal + randomValueOther;

		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("PartyMode_LastPlayedPlayer", activePlayer.index);

		GameEngineSingleton<GameEngineStorage>.Instance.Save();

		// Reloading picks up the index just stored, so SelectNextPlayer moves past this player and
		// may complete the round.
		InitializeStorage();
		if(!IsConfigurationValid())
		{
			ShowPanelInfo();
		}
		else
		{
			ShowPanelOverview();
		}	
		
		Validate();
	}
}
