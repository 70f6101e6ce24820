/*
 * Scrolls this GameObject's ScrollRect vertically while the configured input buttons are held.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectController : MonoBehaviour {

	public float speed;
	public string scrollUp = "UIScrollUp"; 
	public string scrollDown = "UIScrollDown";
	
	private ScrollRect scrollRect;
	// Use this for initialization
	void Start () {
		scrollRect = GetComponent<ScrollRect>();
	}
	
	// Update is called once per frame
	void Update () {
		if (GameEngineSingleton<GameEngineInput>.Instance.GetButton(scrollUp, -1)) {
			// Example: speed 0.5 at 60 fps adds about 0.0083 per frame, crossing the 0 to 1 range
			// in two seconds; holding both buttons cancels out.
			scrollRect.verticalNormalizedPosition += Time.deltaTime * speed;
		}
		if (GameEngineSingleton<GameEngineInput>.Instance.GetButton(scrollDown, -1)) {
			scrollRect.verticalNormalizedPosition -= Time.deltaTime * speed;
		}

	}
}
