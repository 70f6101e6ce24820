/*
 * Shows a full-screen newsfeed image for one feed campaign, and holds back its close button until
 * a configured delay has passed before fading it in. Awake picks one of four close buttons from
 * the screen orientation and a configured or random side, then hides the buttons of the other
 * orientation. Start sets the image, logs the show, hides the banner ad and subscribes to
 * screen-property changes. Update runs on unscaled time to enable and fade the chosen button. A
 * close click plays a sound, waits half a second of real time, then Close undoes the ad, input and
 * event changes and destroys the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameEngineNewsfeedMenu : MonoBehaviour
{
	public Image newsFeedImage;

	public GameEngineNewsfeedFeed feed;

	public CanvasGroup canvasGroupCloseButtonLeftLandscape;
	public Button buttonCloseButtonLeftLandscape;
	public CanvasGroup canvasGroupCloseButtonRightLandscape;
	public Button buttonCloseButtonRightLandscape;
	public CanvasGroup canvasGroupCloseButtonLeftPortrait;
	public Button buttonCloseButtonLeftPortrait;
	public CanvasGroup canvasGroupCloseButtonRightPortrait;
	public Button buttonCloseButtonRightPortrait;

	public Image imageHeaderLandscape;
	public Image imageHeaderPortrait;

	public float timeCloseButtonDelay = 2.0f;
	public float timeCloseButtonFadeIn = 1.0f;

	public CanvasGroup canvasGroupCloseButton;
	public Button buttonCloseButton;

	public float time = 0;

	public GameEngineMenuManager menuManager;

	private AudioSource audioSource;
	
	public void Awake()
	{
		// Navigation events stay off while the menu is open; Close turns them back on.
		GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(false);

		canvasGroupCloseButton.alpha = 0;
		time = 0;

		// This random value between 0 and 1 picks the close side when config gives no Left or
		// Right: above 0.5 picks right, otherwise left.
		float closePosition = Random.value;

		if(GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig != null) {

			// Config values are in milliseconds. The seconds default is multiplied by 1000 as the
			// fallback and the result divided by 1000, so a config value of 3000 gives a 3 second
			// delay.
			timeCloseButtonDelay = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonDelay", timeCloseButtonDelay*1000) / 1000;
			timeCloseButtonFadeIn = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getFloat("Newsfeed/CloseButtonFade", timeCloseButtonFadeIn*1000) / 1000;

			// A missing value, or any value other than Left or Right (case ignored), keeps the
			// random side.
			string closePositionString = GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getString("Newsfeed/CloseButtonPosition", null);

			if(string.IsNullOrEmpty(closePositionString) == false) {

				if(closePositionString.Equals("Left", System.StringComparison.OrdinalIgnoreCase) == true) {
					closePosition = 0;
				}
				else if(closePositionString.Equals("Right", System.StringComparison.OrdinalIgnoreCase) == true) {
					closePosition = 1;
				}
			}
		}

		// Only Portrait and PortraitUpsideDown count as portrait; every other orientation value
		// takes the landscape branch.
		if(Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {

			if(closePosition > 0.5f) {
				buttonCloseButton = buttonCloseButtonRightPortrait;
				canvasGroupCloseButton = canvasGroupCloseButtonRightPortrait;
			}
			else {
				buttonCloseButton = buttonCloseButtonLeftPortrait;
				canvasGroupCloseButton = canvasGroupCloseButtonLeftPortrait;
			}

			buttonCloseButtonRightLandscape.gameObject.SetActive(false);
			canvasGroupCloseButtonRightLandscape.gameObject.SetActive(false);
			buttonCloseButtonLeftLandscape.gameObject.SetActive(false);
			canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(false);

			buttonCloseButtonRightPortrait.gameObject.SetActive(true);
			canvasGroupCloseButtonRightPortrait.gameObject.SetActive(true);
			buttonCloseButtonLeftPortrait.gameObject.SetActive(true);
			canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(true);

			// Both buttons of the active orientation start non-interactable and invisible. Update
			// later enables and fades only the chosen one, so the other stays active but hidden.
			buttonCloseButtonRightPortrait.interactable = false;
			buttonCloseButtonLeftPortrait.interactable = false;

			canvasGroupCloseButtonRightPortrait.alpha = 0;
			canvasGroupCloseButtonLeftPortrait.alpha = 0;

			imageHeaderLandscape.gameObject.SetActive(false);
			imageHeaderPortrait.gameObject.SetActive(true);
		}
		else {
			if(closePosition > 0.5f) {
				buttonCloseButton = buttonCloseButtonRightLandscape;
				canvasGroupCloseButton = canvasGroupCloseButtonRightLandscape;
			}
			else {
				buttonCloseButton = buttonCloseButtonLeftLandscape;
				canvasGroupCloseButton = canvasGroupCloseButtonLeftLandscape;
			}

			buttonCloseButtonRightLandscape.gameObject.SetActive(true);
			canvasGroupCloseButtonRightLandscape.gameObject.SetActive(true);
			buttonCloseButtonLeftLandscape.gameObject.SetActive(true);
			canvasGroupCloseButtonLeftLandscape.gameObject.SetActive(true);

			buttonCloseButtonRightPortrait.gameObject.SetActive(false);
			canvasGroupCloseButtonRightPortrait.gameObject.SetActive(false);
			buttonCloseButtonLeftPortrait.gameObject.SetActive(false);
			canvasGroupCloseButtonLeftPortrait.gameObject.SetActive(false);

			buttonCloseButtonRightLandscape.interactable = false;
			buttonCloseButtonLeftLandscape.interactable = false;

			canvasGroupCloseButtonRightLandscape.alpha = 0;
			canvasGroupCloseButtonLeftLandscape.alpha = 0;

			imageHeaderLandscape.gameObject.SetActive(true);
			imageHeaderPortrait.gameObject.SetActive(false);
		}
	}
	
	public void Start()
	{
		this.audioSource = GetComponent<AudioSource>();

		// Applies the image for the current orientation before subscribing to later changes.
		this.OnScreenPropertiesChanged();
		// As the last sibling, the menu is drawn above the other children of its parent.
		transform.SetAsLastSibling();
			
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Show", new Dictionary<string, object> {
			{ "Campagin", feed.name },
		} );

		GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(true);

		GameEngine.screenPropertiesChanged += this.OnScreenPropertiesChanged;

		GameEngineSingleton<GameEngineAds>.Instance.WillShowInterstitial();

		buttonCloseButton.interactable = false;
	}

	/// <summary>
	/// Builds a new sprite from the whole texture with a centred pivot. Portrait prefers the
	/// portrait texture and falls back to the landscape one. Landscape uses only the landscape
	/// texture, so with just a portrait texture the previous sprite stays.
	/// </summary>
	public void OnScreenPropertiesChanged()
	{
		if(this.feed != null) {
			
			if(Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {

				if(this.feed.imageTexturePortrait != null) {
					this.newsFeedImage.sprite = Sprite.Create(this.feed.imageTexturePortrait, new Rect(0.0f, 0.0f, this.feed.imageTexturePortrait.width, this.feed.imageTexturePortrait.height), new Vector2(0.5f, 0.5f));
				}
				else if(this.feed.imageTextureLandscape != null) {
					this.newsFeedImage.sprite = Sprite.Create(this.feed.imageTextureLandscape, new Rect(0.0f, 0.0f, this.feed.imageTextureLandscape.width, this.feed.imageTextureLandscape.height), new Vector2(0.5f, 0.5f));
				}
			}
			else {

				if(this.feed.imageTextureLandscape != null) {
					this.newsFeedImage.sprite = Sprite.Create(this.feed.imageTextureLandscape, new Rect(0.0f, 0.0f, this.feed.imageTextureLandscape.width, this.feed.imageTextureLandscape.height), new Vector2(0.5f, 0.5f));
				}
			}
		}
	}

	public void Update()
	{
		// Unscaled time keeps the countdown and fade running even when Time.timeScale is zero.
		time += Time.unscaledDeltaTime;

		if(time > timeCloseButtonDelay) {

			buttonCloseButton.interactable = true;

			// Alpha rises linearly over the fade time. With delay 2 and fade 1, at time 2.5 alpha
			// is 1 - (3 - 2.5) / 1 = 0.5; from time 3 on it is clamped to 1.
			canvasGroupCloseButton.alpha = 1 - ((timeCloseButtonDelay + timeCloseButtonFadeIn) - time) / timeCloseButtonFadeIn;

			if(canvasGroupCloseButton.alpha > 1.0f) {
				canvasGroupCloseButton.alpha = 1.0f;
			}
		}
	}
	
	private void Close()
	{
		GameEngineSingleton<GameEngineAds>.Instance.WillHideInterstitial();
		GameEngineSingleton<GameEngineNewsfeed>.Instance.OnCloseNewsfeed();
		GameEngineSingleton<GameEngineAds>.Instance.ForceHideBanner(false);

		// Removing the handler from the static event before Destroy keeps it from calling into a
		// destroyed menu.
		GameEngine.screenPropertiesChanged -= this.OnScreenPropertiesChanged;

		GameEngineSingleton<GameEngineInput>.Instance.SendNavigationEvents(true);
		
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Waits 0.5 seconds of real time, checking once per frame. This gives the click sound half a
	/// second before Destroy removes this object and its AudioSource.
	/// </summary>
	IEnumerator callOnCloseDelayed()
	{
		float start = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < start + 0.5f) {
			yield return null;
		}

		this.Close();
	}

	public void OnCloseClicked()
	{
		this.audioSource.Play();
		StartCoroutine(this.callOnCloseDelayed());
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Close");
	}

	/// <summary>
	/// Requests the analytics URL and disposes of the request once it completes; the response is
	/// not read.
	/// </summary>
	IEnumerator OpenAnalyticsURL(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		www.Dispose();
	}
	
	public void OnImageClicked()
	{
		this.audioSource.Play();

		if(this.feed.linkAnalyticsUrl != null) {
			StartCoroutine(this.OpenAnalyticsURL(this.feed.linkAnalyticsUrl));
		}

		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Newsfeed Click");

		// The link URL is passed through MakeAffiliateLink before the platform opens it.
		Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(feed.linkUrl));
	}
}
