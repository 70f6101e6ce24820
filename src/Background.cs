/*
 * Holds references to two Image components, backgroundMain and background, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class Background : MonoBehaviour {
	public Image backgroundMain;
	public Image background;
}
