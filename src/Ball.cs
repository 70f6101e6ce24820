using UnityEngine;

/// <summary>
/// The match ball. x, y and z are its position; speed and the accelerations are kept by the match
/// rules.
/// </summary>
public class Ball : MonoBehaviour
{
	public float speed;
	public float accX;
	public float accZ;

	[Header("Audio Clips")]
	public AudioClip audioClipBallStop;

	public float x
	{
		get { return transform.position.x; }
		set { transform.position = new Vector3(value, transform.position.y, transform.position.z); }
	}

	public float y
	{
		get { return transform.position.y; }
		set { transform.position = new Vector3(transform.position.x, value, transform.position.z); }
	}

	public float z
	{
		get { return transform.position.z; }
		set { transform.position = new Vector3(transform.position.x, transform.position.y, value); }
	}
}
