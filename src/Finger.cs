/*
 * Sways a UI element sideways by up to 50 units and pulses its scale, and hides the object once
 * the stored GameModeFingerShownNew value is 1, checked at Start and every frame.
 */
using UnityEngine;

public class Finger : MonoBehaviour
{
	float start;

	void Start()
	{
		start = Time.time;

		if (GameEngineSingleton<SeasonManager>.Instance.loadValue(SeasonManager.StorageKey.GameModeFingerShownNew) == 1) {
			gameObject.SetActive(false);			
		}
	}
	
	void Update()
	{
		GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Sin(Time.time * 4) * 50, GetComponent<RectTransform>().anchoredPosition.y);

		float scale = 1.0f + Mathf.Cos(Time.time * 4) * 0.15f;
		// The raw value runs from 0.85 to 1.15, so the clamp flattens each peak; cos 1 gives 1.15,
		// held at 1.1.
		scale = Mathf.Clamp(scale, 0.9f, 1.1f);
		GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);

		if (GameEngineSingleton<SeasonManager>.Instance.loadValue(SeasonManager.StorageKey.GameModeFingerShownNew) == 1) {
			gameObject.SetActive(false);			
		}
	}
}
