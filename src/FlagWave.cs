using UnityEngine;

public class FlagWave : MonoBehaviour {

	public int startAngle = 0;
	private Vector3 org;
	private float start;
	private float ang;
	
	// Use this for initialization
	void Start () {

		org = transform.localRotation.eulerAngles;
		// Converts the start angle from degrees to radians, so objects can wave out of phase.
		start = startAngle * Mathf.Deg2Rad;
	}
	
	// Update is called once per frame
	void Update () {

		// Unscaled time keeps flags waving while the game is paused.
		ang += (Time.unscaledDeltaTime*8);
		// Swings the local Z angle between org.z and org.z + 2 degrees.
		transform.localRotation = Quaternion.Euler(org.x, org.y, org.z + (Mathf.Sin(start+ang)*1f) + 1f);
	}
}
