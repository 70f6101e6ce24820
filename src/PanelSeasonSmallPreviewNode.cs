/*
 * Shows a season logo on its own GameObject's Image, dimmed unless selected. Both setters use the
 * Image that Awake fetches, so Awake must run first.
 */
using UnityEngine;
using UnityEngine.UI;


public class PanelSeasonSmallPreviewNode : MonoBehaviour {
	[HideInInspector]
	public Button button;
	private Image imageLogo;

	private SeasonDefinition seasonDefinition_;
	public SeasonDefinition seasonDefinition {
		get {
			return seasonDefinition_;
		}
		set {
			seasonDefinition_ = value;
			imageLogo.sprite = seasonDefinition_.spriteLogo;
		}
	}

	private bool selected_;
	public bool selected
	{
		get {
			return selected_;
		}
		set {
			selected_ = value;
			// Keeps the RGB channels and switches only the alpha, between 1 and 0.2.
			imageLogo.color = new Color(imageLogo.color.r, imageLogo.color.g, imageLogo.color.b, selected_ ? 1f : 0.20f);
		}
	}

	public void Awake() {
		button = GetComponent<Button>();
		imageLogo = GetComponent<Image>();
		selected = false;
	}

}
