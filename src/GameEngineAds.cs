using System;
using UnityEngine;

/// <summary>
/// Ads state. The ad service is not part of this build: ad requests are logged.
/// </summary>
[Prefab]
public class GameEngineAds : GameEngineSingleton<GameEngineAds> {

	public static event Action OnAdStatusChanged;

	[HideInInspector]
	public bool adsDisabledTemporarly;

	private const string STORAGE_KEY = "AdsDisabledPermanently";

	private GameEngineAds() : base() {
	}

	/// <summary>
	/// Ads are off for good (e.g. bought away); kept in storage.
	/// </summary>
	public bool adsDisabledPermanently {
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool(STORAGE_KEY, false); }
		set {
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool(STORAGE_KEY, value);
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
			if(OnAdStatusChanged != null)
				OnAdStatusChanged();
		}
	}

	public void ShowInterstitial() {
		if(adsDisabledPermanently || adsDisabledTemporarly)
			return;
		Debug.Log("GameEngineAds: show interstitial");
	}

	public void ForceHideBanner(bool hide) {
		Debug.Log("GameEngineAds: force hide banner " + hide);
	}

	public void WillShowInterstitial() {
		Debug.Log("GameEngineAds: an interstitial will show");
	}

	public void WillHideInterstitial() {
		Debug.Log("GameEngineAds: an interstitial will hide");
	}
}
