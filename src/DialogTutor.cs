/*
 * A Dialog that pauses the game once opened; its other overrides only call the Dialog versions.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogTutor : Dialog {

	public override void OnMenuOpened () {
	
		base.OnMenuOpened ();

		Game.SetPause (true);
	}

	public override void OnLeftButtonClicked() {
	
		base.OnLeftButtonClicked ();
	}

	public override void OnMenuClosed () {
	
		base.OnMenuClosed ();
	}
}
