/*
 * Shows a two-button dialog with title, sub-header, text and image slots, driven through the
 * MenuManager found by name. Awake blanks both button labels and hides bigImage. A click plays the
 * click sound, pops the menu if that button's close flag is set, and then calls its delegate.
 * Unlike Dialog, opening does not hide empty buttons, and closing destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogImageAndText : Menu {

	private MenuManager menuManager;

	public delegate void onLeftButtonDelegate();
	public delegate void onRightButtonDelegate();

	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
	public GameObject panelSubHeader;
	public GameObject panelImage;
	public GameObject panelText;

	public Text labelImageText;
	public Text labelText;
	public Text labelSubHeader;
	public Text labelTitle;

	public Text labelButtonLeft;
	public Text labelButtonRight;

	public Image buttonImageLeft;
	public Image buttonImageRight;

	public Image image;
	public Image bigImage;

	public DialogImageAndText.onLeftButtonDelegate onLeftButton;
	public DialogImageAndText.onRightButtonDelegate onRightButton;

	/// <summary>
	/// Both flags default to true. Setting one to false keeps the dialog open after that button's
	/// callback runs.
	/// </summary>
	public bool closeOnLeftButtonClicked = true;
	public bool closeOnRightButtonClicked = true;

	public override void Awake() {

		base.Awake();

		menuManager = GameObject.Find ("MenuManager").GetComponent("MenuManager") as MenuManager;
		
		labelButtonLeft.text = string.Empty;
		labelButtonRight.text = string.Empty;
		bigImage.gameObject.SetActive(false);
	}

	public void OnLeftButtonClicked() {
	
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		if(closeOnLeftButtonClicked)
			menuManager.PopMenu();
		
		if(onLeftButton != null)
			onLeftButton();
	}
	
	public void OnRightButtonClicked() {
	
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		if(closeOnRightButtonClicked)
			menuManager.PopMenu();
		
		if(onRightButton != null)
			onRightButton();
	}

	public override void OnMenuOpen () {

		base.OnMenuOpen ();
	}

	public override void OnMenuClosed () {

		Destroy(this.gameObject);
	}
}
