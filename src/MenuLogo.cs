/*
 * Makes a UI logo drift around a point near the top-left of the screen and sway its rotation. The
 * point and the movement scale with the parent canvas's scaleFactor.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLogo : MonoBehaviour
{
	private Vector3 orgPos;

	private float scaleFactor;

	void Start ()
	{
		scaleFactor = this.transform.parent.GetComponent<Canvas>().scaleFactor;

		// Anchor point 250 scaled units from the left and 200 below the top, in screen pixels.
		orgPos = new Vector3(250.0f * scaleFactor, Screen.height - 200.0f * scaleFactor, 0);
	}
	
	void Update ()
	{
		// Horizontal and vertical waves of different speeds trace a looping path; at time 0 the
		// logo sits 40 scaled units above the anchor.
		transform.position = new Vector3(orgPos.x + Mathf.Sin(Time.timeSinceLevelLoad * 3.0f) * 50.0f * scaleFactor, orgPos.y + Mathf.Cos(Time.timeSinceLevelLoad * 4.0f) * 40.0f * scaleFactor, orgPos.z);
		// Tilts between -20 and +20 degrees around the z axis.
		transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.timeSinceLevelLoad * 2.5f) * 20.0f);
	}
}
