/*
 * Shows a modal dialog with up to three buttons, run through the MenuManager found by name. Awake
 * blanks every button label, so a caller sets the texts and callbacks after instantiating;
 * OnMenuOpen then shows only the buttons with non-empty labels. A click plays the click sound,
 * pops the menu unless dontCloseOnButtonClick is set, and then calls the matching delegate.
 * Closing destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : Menu {

	private MenuManager menuManager;

	public delegate void onLeftButtonDelegate();
	public delegate void onRightButtonDelegate();
    public delegate void onMiddleButtonDelegate();

	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
    public GameObject panelButtonMiddle;

	public Text labelHeader;
	public Text labelTitle;
    public Text labelText;

	public Text labelButtonLeft;
	public Text labelButtonRight;
    public Text labelButtonMiddle;

    public Image buttonImageLeft;
    public Image buttonImageRight;
    public Image buttonImageMiddle;

	public Dialog.onLeftButtonDelegate onLeftButton;
	public Dialog.onRightButtonDelegate onRightButton;
    public Dialog.onMiddleButtonDelegate onMiddleButton;

	public bool dontCloseOnButtonClick = false;

	public override void Awake() {

		base.Awake();

		// Requires a GameObject named MenuManager that carries that component. Otherwise
		// GameObject.Find returns null and this line throws.
		menuManager = GameObject.Find ("MenuManager").GetComponent("MenuManager") as MenuManager;

		labelButtonLeft.text = string.Empty;
		labelButtonRight.text = string.Empty;
        labelButtonMiddle.text = string.Empty;
        panelButtonMiddle.gameObject.SetActive(false);
    }

	/// <summary>
	/// Virtual so subclasses can extend the left click; the right and middle handlers are not
	/// virtual.
	/// </summary>
	public virtual void OnLeftButtonClicked() {
        // Sound stuff
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		// The pop runs before the callback, so any menu the callback opens is pushed after this
		// dialog is popped.
		if(!dontCloseOnButtonClick)
			menuManager.PopMenu();
		
		if(onLeftButton != null)
			onLeftButton();
	}

	public void OnRightButtonClicked() {
        // Sound stuff
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		if(!dontCloseOnButtonClick)
			menuManager.PopMenu();
		
		if(onRightButton != null)
			onRightButton();
	}

	public void OnMiddleButtonClicked() {
        // Sound stuff
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if (!dontCloseOnButtonClick)
            menuManager.PopMenu();

        if (onMiddleButton != null)
            onMiddleButton();
    }

	public override void OnMenuOpen() {

		if(labelButtonLeft.text != string.Empty) {
			panelButtonLeft.SetActive(true);
		} else {
			panelButtonLeft.SetActive(false);
		}

		if(labelButtonRight.text != string.Empty) {
			panelButtonRight.SetActive(true);
		} else {
			panelButtonRight.SetActive(false);
		}

        if (labelButtonMiddle.text != string.Empty) {
            panelButtonMiddle.SetActive(true);
        } else {
            panelButtonMiddle.SetActive(false);
        }

        base.OnMenuOpen();
	}

	public override void OnMenuClosed() {

		// Because closing destroys the object, each dialog instance can be shown only once.
		Destroy(this.gameObject);
	}
}
