/*
 * Removes its whole game object immediately in any non-editor build.
 */
using UnityEngine;

public class DestroyIfRuntime : MonoBehaviour {

	private void Awake() {
		if(!Application.isEditor) {
			DestroyImmediate(this.gameObject);
		}
	}
}
