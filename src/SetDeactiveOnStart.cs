/*
 * Deactivates its own GameObject as soon as it starts.
 */
using UnityEngine;

public class SetDeactiveOnStart : MonoBehaviour {

	void Start () {
        gameObject.SetActive(false);
	}
	

}
