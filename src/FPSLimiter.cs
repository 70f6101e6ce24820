using UnityEngine;

public class FPSLimiter : MonoBehaviour {

	public int desiredFPS;
    public static bool deterministic = false;
    // Use this for initialization
    void Start () {

        // The rate is always fixed at 60; desiredFPS is not read.
        Application.targetFrameRate = 60;
    }

    void Awake() {
        // Calling Start from Awake applies the cap as early as possible.
        Start();
    }

    // Update is called once per frame
    void Update () {
		

	}
}
