/*
 * Holds the UI references for one table entry: team logo and name; games, win, draw, loss and
 * points labels; and highlight and rank images.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRoundTableEntry : MonoBehaviour {
	public Image imageLogo;
	public Text labelTeam;
	public Text labelGames;
	public Text labelWin;
	public Text labelDraw;
	public Text labelLoss;
	public Text labelPoints;
	public Image panelHighlight;
	public Image imageRank;
	
	
	public PanelRoundTableEntry () {
	}
}
