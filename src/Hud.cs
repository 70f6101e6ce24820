using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game overlay with the pause and replay buttons and the match clock.
/// </summary>
public class Hud : MonoBehaviour
{
	public Button buttonPause;
	public Button buttonRecord;
	public Text time;
	public MenuRecord menuRecord;

	/// <summary>
	/// Opens the replay menu with playback, or closes both and lets the match go on. Playback starts
	/// before the menu opens, so the live positions are saved before the menu seeks the recording.
	/// </summary>
	public void OnRecordClicked()
	{
		GameEngineMenuManager menuManager = GameEngineMenuManager.globalMenuManager();

		if (!menuRecord.IsOpen)
		{
			menuRecord.OnPlayback(true);
			menuManager.PushMenu(menuRecord);
		}
		else
		{
			menuRecord.OnPlayback(false);
			menuManager.PopMenu();
			Game.SetPause(false);
		}
	}
}
