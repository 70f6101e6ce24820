/*
 * Holds an array of trophy Image references and a method taking a season definition.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelTrophies : MonoBehaviour {

	public Image[] imageTrophies;

	public PanelTrophies() {
	}

	public void SetTrophiesForSeason(SeasonDefinition seasonDefinition) {
		foreach (Image image in imageTrophies) {
		}
	}
}
