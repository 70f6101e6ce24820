/*
 * Drives the in-match pause menu: when opened it fills per-team match statistics from the Game
 * component and pauses play unless told not to, and it unpauses when closed or left. Start must
 * run before OnMenuOpen, because it looks up the Game object that every later method reads.
 * Leaving for the main menu saves season progress, unhooks the game's delegates and loads the menu
 * scene one frame later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MenuPause : Menu {
	Game game;
	Text[] stats;
	/// <summary>
	/// Set only by HideResumeButtonAndDontPause; it must be set before OnMenuOpen to keep the game
	/// running.
	/// </summary>
	bool dontPause=false;
	public Button buttonResume;
	public Button buttonBack;
	public Button buttonShowControls;
	public Text[] goals;
	public Text[] possession;
	public Text[] shots;
	public Text[] passes;
	public Text[] passesCompleted;
	public Text[] corners;
	public Text[] penalties;
	public Image imageLogoTeamLeft;
	public Image imageLogoTeamRight;


	public override void Start() {
		base.Start();

		game=GameObject.Find("Game").GetComponent<Game>();

		imageLogoTeamLeft.sprite=GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
		imageLogoTeamRight.sprite=GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
	}


	public override void OnMenuOpen() {
		base.OnMenuOpen();

		UpdateControls();

		// Game arrays are indexed by team 1 and 2, while the UI arrays use 0 and 1.
		float pos=game.stat_ball[1]+game.stat_ball[2];

		for (int t=1;t<=2;t++) {
			goals[t-1].text=string.Empty+game.stat_score[t];

			if (pos>0) {
				float posteam=game.stat_ball[t];

				// Adding 0.5 before the int cast rounds to nearest, e.g. 30 of 100 gives 30.5,
				// which shows as 30%.
				float percent=posteam/pos*100+.5f;

				possession[t-1].text=string.Empty+(int)percent+"%";
			}
			else {
				possession[t-1].text="0%";
			}

			shots[t-1].text=string.Empty+game.stat_shots[t];
			passes[t-1].text=string.Empty+game.stat_passes[t];

			if (game.stat_passes[t]>0)
				passesCompleted[t-1].text=string.Empty+(int)(100f/game.stat_passes[t]*game.stat_passok[t])+"%";
			else
				passesCompleted[t-1].text="0%";

			corners[t-1].text=string.Empty+game.stat_corner[t];
			penalties[t-1].text=string.Empty+game.stat_penalty[t];
		}

		Game.SetPause(!dontPause);

		// With the resume button hidden, focus moves to the back button.
		if (!buttonResume.gameObject.activeSelf)
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject=buttonBack.gameObject;
	}

	public void OnBackToMenuClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);

		Game.SetPause(false);

		PlayerProfile profile=GameEngineSingleton<PlayerProfile>.Instance;

		// Leaving an unfinished party-mode match adds five goals against the player, both for the
		// round and in total, before saving.
		if (game.endMatch==0 && profile.selectedGameModeDefinition.partyMode) {
			PartyPlayer self=profile.partyPlayer;
			self.goalsSelfRound=self.goalsSelfRound;
			profile.partyPlayer.goalsOtherRound+=5;

			PartyPlayer all=profile.partyPlayer;
			all.goalsSelfTotal=all.goalsSelfTotal;
			profile.partyPlayer.goalsOtherTotal+=5;

			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}

		GameEngineSingleton<SeasonManager>.Instance.saveProgress(profile.selectedGameModeDefinition);
		GameEngineSingleton<SeasonManager>.Instance.submitGameProgress();

		game.RemoveDelegates();

		StartCoroutine(LoadMenu());
	}

	/// <summary>
	/// Loading of the Menu scene waits one frame.
	/// </summary>
	IEnumerator LoadMenu() {
		yield return null; 

		Application.LoadLevel("Menu");
	}

	public override void OnMenuClosed() {
		Game.SetPause(false);

		base.OnMenuClosed();
	}


	public void OnControlsClicked() {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		// Toggles the ShowControls flag, which falls back to whether touch input exists when it is
		// unset.
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("ShowControls",!GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ShowControls",GameEngineSingleton<GameEngineInput>.Instance.hasTouch));
		GameEngineSingleton<GameEngineStorage>.Instance.Save();

		UpdateControls();
	}

	public void HideResumeButtonAndDontPause() {
		buttonResume.gameObject.SetActive(false);
		buttonShowControls.gameObject.SetActive(false);
		dontPause=true;
	}

	public void UpdateControls() {
		if (!GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
			buttonShowControls.gameObject.SetActive(false);

		// Uses the same touch-based fallback as OnControlsClicked, so the label matches the
		// toggle.
		if (GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("ShowControls",GameEngineSingleton<GameEngineInput>.Instance.hasTouch))
			buttonShowControls.GetComponentInChildren<Text>(true).text="HIDE CONTROLS";
		else
			buttonShowControls.GetComponentInChildren<Text>(true).text="SHOW CONTROLS";

		game.joypad.UpdateControls();
	}

	public void OnEnable() {
	}


	public void OnDisable() {
	}
}
