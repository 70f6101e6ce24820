/*
 * Gates the side-selection screen. Every frame, VerifySelection disables the Next button and the
 * whole canvas group, then turns them back on only once every controller reports ready and at
 * least one is assigned to a team. When Next is clicked, the connected controller count and each
 * controller's team are copied into the player profile before the game starts from the current
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;



public class MenuSelectSide : Menu {
	public PlayerControllerSelect[] players;
	public Button buttonNext;

	MenuManager menuManager;

	public Image teamLogoLeft;
	public Image teamLogoRight;

	public Text labelWaiting;
	// Use this for initialization
	override public void Awake () {
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	public override void Update () {
		base.Update();
		VerifySelection();
	}

	public void VerifySelection() {
		labelWaiting.gameObject.SetActive(true);
		
		// Check first if any controller is not assigned
		buttonNext.interactable = false;
		GetComponent<CanvasGroup>().interactable = false;
		foreach (PlayerControllerSelect controller in players) {
			if (controller.IsReady() == false) {
				// If an input source is not assigned, disable selection
				GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = null;
				return;
			}		
		}
		
		// Check if there is at least one team selected
		int numTeamsSelected = 0;
		foreach (PlayerControllerSelect controller in players) {
			if (controller.IsAssignedToTeam()) numTeamsSelected += 1;
		}
		
		if (numTeamsSelected == 0) {
			// If no team is selected, disable selection
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = null;
			return;
		}
				
		labelWaiting.gameObject.SetActive(false);
		buttonNext.interactable = true;
		GetComponent<CanvasGroup>().interactable = true;
		// Focus moves to Next only when nothing is selected, so a selection the player has already
		// made is kept across frames.
		if (GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject == null) {
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		}
		
	}

	
	public override void OnMenuOpen() {
		base.OnMenuOpen();

		teamLogoLeft.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
		teamLogoRight.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;

		// Starts non-interactive, and VerifySelection in Update enables it once both conditions
		// hold.
		GetComponent<CanvasGroup>().interactable = false;
	}
	
	public override void OnMenuClosed() {
		base.OnMenuClosed();
	}

	public void OnNextClicked () {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		GameEngineSingleton<PlayerProfile>.Instance.players = GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount();
		int index = 0;
		// Teams are written in the order of the players array, so playersTeam[0] gets the first
		// controller's team.
		foreach (PlayerControllerSelect controller in players) {
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[index++] = controller.team;
		}
		
		menuManager.StartGame(menuManager.CurrentMenu);
	}
	
	public void OnBackClicked () {
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.BackMenu();
	}
	
	
}
