/*
 * Displays one team's logo, ratings, name, up to three trophy icons and an optional
 * watch-video-to-unlock panel. Assigning teamDefinition fills all of these at once. It asks
 * SeasonManager for trophies by season if one is set, otherwise by gameMode, so season or gameMode
 * must be set before the team. Clicks on the video button are forwarded to the onWatchVideoClicked
 * callback when one is attached.
 */
using UnityEngine;
using UnityEngine.UI;
using System;



public class PanelTeamNode : MonoBehaviour {
	public Image imageLogo;
	public Text labelTeamName;
	public Text labelTeamValueOff;
	public Text labelTeamValueDef;
	public Text labelTeamValueGoal;
	
	public Image imageTrophy1;
	public Image imageTrophy2;
	public Image imageTrophy3;

	public Sprite spriteGold;
	public Sprite spriteSilver;
	public Sprite spriteBronze;


	public RectTransform panelWatchVideo;
	public Action onWatchVideoClicked;
	public Text labelWatchVideosLeft;
	public Button buttonWatchVideo;

	public GameModeDefinition gameMode;
	public SeasonDefinition season;
	

	private TeamDefinition teamDefinition_;
	public TeamDefinition teamDefinition {
		get {
			return teamDefinition_;
		}
		set {
			teamDefinition_ = value;
			
			// If sprite in team definition is null keep sprite from prefab
			if (teamDefinition_.logo != null) {
				imageLogo.sprite = teamDefinition_.logo;
			}
			labelTeamValueDef.text = "" + teamDefinition_.defense;
			labelTeamValueOff.text = "" + teamDefinition_.offense;
			labelTeamValueGoal.text = "" + teamDefinition_.goal;
			labelTeamName.text = teamDefinition_.nameTeam;
			SeasonManager.Trophy trophy1 = SeasonManager.Trophy.None;
			SeasonManager.Trophy trophy2 = SeasonManager.Trophy.None;
			SeasonManager.Trophy trophy3 = SeasonManager.Trophy.None;

			if (season != null) {
				GameEngineSingleton<SeasonManager>.Instance.getTrophies(season, teamDefinition_, ref trophy1, ref trophy2, ref trophy3);			
			} else {
				GameEngineSingleton<SeasonManager>.Instance.getTrophies(gameMode, teamDefinition_, ref trophy1, ref trophy2, ref trophy3);
			}

			// The trophy value, cast to int, indexes this array, so 1 shows bronze, 2 silver and 3
			// gold. A None trophy leaves the image's existing sprite unchanged.
			Sprite[] trophySprites = new Sprite[] { null, spriteBronze, spriteSilver, spriteGold };
			if (trophy1 != SeasonManager.Trophy.None) {
				imageTrophy1.sprite = trophySprites[(int)trophy1];
			} 

			if (trophy2 != SeasonManager.Trophy.None) {
				imageTrophy2.sprite = trophySprites[(int)trophy2];
			}

			if (trophy3 != SeasonManager.Trophy.None) {
				imageTrophy3.sprite = trophySprites[(int)trophy3];
			}
		}
	}		



	public void Awake() {

	}

	public void OnWatchVideoClicked() {
		if (onWatchVideoClicked != null) {
			onWatchVideoClicked();
		}
	}
	
	public void UpdateWatchVideo (bool seasonMode, bool quickGameMode) {
		// The panel is hidden first so it stays hidden whenever there is no team or the team needs
		// no video.
		panelWatchVideo.gameObject.SetActive(false);
		if (teamDefinition_ == null) return;
				
		if (teamDefinition_.RequiresVideoWatchToUnlock(seasonMode, quickGameMode) == false) return;
		
		panelWatchVideo.gameObject.SetActive(true);
		
		int videosLeft = teamDefinition_.GetVideosToWatchLeft();
		// With 1 video left the text reads WATCH 1 VIDEO TO UNLOCK THIS TEAM; with 3 it reads
		// WATCH 3 VIDEOS TO UNLOCK THIS TEAM.
		labelWatchVideosLeft.text = "WATCH " + videosLeft + " VIDEO" + (videosLeft != 1 ? "S " : " ") + "TO UNLOCK THIS TEAM";	
	}

	public void HideTrophies(bool hide) {
		imageTrophy1.gameObject.SetActive(!hide);
		imageTrophy2.gameObject.SetActive(!hide);
		imageTrophy3.gameObject.SetActive(!hide);
	}
	
}
