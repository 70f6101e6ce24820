/*
 * Resets position to the world origin and local scale to one at start.
 */
using UnityEngine;

public class SetHudScaleOnStart : MonoBehaviour {


    void Start()
    {
        transform.position = new Vector3(0, 0, 0);
        transform.localScale = new Vector3(1, 1, 1);
    }


    void Update()
    {
    
    }
}
