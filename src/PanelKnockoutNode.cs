/*
 * Holds a score label plus a name label and a logo image for each of a left and a right team, with
 * no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelKnockoutNode : MonoBehaviour {
	public Text labelScore;
	public Text labelTeamLeft;
	public Text labelTeamRight;
	
	public Image logoTeamLeft;
	public Image logoTeamRight;
	
	
	public PanelKnockoutNode () {
	}
}
