/*
 * Keeps the shadow transform under this object at height 0.1, turned to match its heading.
 */
using UnityEngine;

public class SpriteShadow : MonoBehaviour {


    public Transform spriteShadow;

    void Start() 
    {
    }

    void Update() 
    {
        spriteShadow.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
        // The 90° X tilt lays the shadow flat.
        spriteShadow.rotation = Quaternion.Euler(90, transform.eulerAngles.y, 0);
    }
}
