/*
 * Fills a season panel from a SeasonDefinition. Assigning the seasonDefinition property writes the
 * logo, the upper-cased name and info text, and the gold, silver and bronze trophy counts that
 * SeasonManager reports for that season.
 */
using UnityEngine;
using UnityEngine.UI;
using System;



public class PanelSeasonNode : MonoBehaviour {
	public Image imageLogo;
	public Text labelSeasonName ;
	public Text labelSeasonInfo ;

	public Text trophyGold;
	public Text trophySilver;
	public Text trophyBronze;

	public Image imageTrophyGold;
	public Image imageTrophySilver;
	public Image imageTrophyBronze;

	private SeasonDefinition seasonDefinition_;
	public SeasonDefinition seasonDefinition {
		get {
			return seasonDefinition_;
		}
		set {
			seasonDefinition_ = value;

			// If sprite in season definition is null keep sprite from prefab
			if (seasonDefinition_.spriteLogo != null) {
				imageLogo.sprite = seasonDefinition_.spriteLogo;
			}
			labelSeasonName.text = seasonDefinition_.seasonName.ToUpper();
			labelSeasonInfo.text = seasonDefinition_.info.ToUpper();

			// Set Trophies data
			int  seasonCompletedGold = 0;
			int  seasonCompletedSilver = 0;
			int  seasonCompletedBronze = 0;
			GameEngineSingleton<SeasonManager>.Instance.getTrophiesCount(seasonDefinition_, ref seasonCompletedGold, ref seasonCompletedSilver, ref seasonCompletedBronze);

			// Each trophy image is first dimmed to a partial alpha and then set to opaque white
			// only if its count is nonzero. For example, counts of 2, 0 and 1 show gold and bronze
			// at full opacity and silver dimmed, with labels 2, 0 and 1.
			imageTrophyGold.color = new Color(1f, 1f, 1f, 0.23529411764705882f);
			imageTrophySilver.color = new Color(1f, 1f, 1f, 0.23529411764705882f);
			imageTrophyBronze.color = new Color(1f, 1f, 1f, 0.23529411764705882f);

			trophyGold.text = seasonCompletedGold.ToString();
			trophySilver.text = seasonCompletedSilver.ToString();
			trophyBronze.text = seasonCompletedBronze.ToString();

			// If earned set opacity to 100% otherwise leave it at lower opacity
			if (seasonCompletedGold != 0) {
				imageTrophyGold.color = Color.white;
			}

			if (seasonCompletedSilver != 0) {
				imageTrophySilver.color = Color.white;
			}

			if (seasonCompletedBronze != 0) {
				imageTrophyBronze.color = Color.white;
			}

		}
	}

	public void Awake() {




	}

}
