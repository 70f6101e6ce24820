/*
 * Oscillates local position along amplitude and yaw by rotateDegrees, both following one sine of
 * an accumulated timer.
 */
using UnityEngine;

public class SkillgameStickman : MonoBehaviour {

    public float timer;
    public Vector3 amplitude;
    public float speed;
    public float rotateDegrees;
    
	void Start () 
    {
	}
	
	void Update ()
    {
        timer += Game.deltaTime;
        // Sin ranges from -1 to 1, so offsets span ±amplitude; one cycle takes 2π/speed of timer.
        float sin = Mathf.Sin(timer * speed);
        transform.localPosition = new Vector3(sin * amplitude.x, sin * amplitude.y, sin * amplitude.z);
        transform.localRotation = Quaternion.Euler(0, Mathf.Sin(timer * speed) * rotateDegrees, 0);
	}
}
