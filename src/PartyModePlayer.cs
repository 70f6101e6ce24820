using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player row of the party mode menu; the menu fills its labels and images.
/// </summary>
public class PartyModePlayer : MonoBehaviour
{
	public int index;

	public InputField inputName;
	public Text labelRank;
	public Text labelRankRound;
	public Text labelGoals;
	public Text labelGoalsRound;
	public Text labelEnable;
	public Text labelNext;
	public Text labelTrophy;
	public Text labelTrophyLoser;
	public Image imageBackground;
	public Image imageTrophy;
	public Image imageTrophyLoser;
	public Image imageWinnerRound;
	public Image imageLoserRound;
	public CanvasGroup canvasGroupContent;
	public Button buttonState;
	public Button buttonNext;

	/// <summary>
	/// The profile's party player of this row's index.
	/// </summary>
	public PartyPlayer player
	{
		get { return GameEngineSingleton<PlayerProfile>.Instance.partyPlayers[index]; }
	}
}
