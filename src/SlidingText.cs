/*
 * Continuously scrolls the ScrollRect on this object horizontally, wrapping back to the start near
 * the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlidingText : MonoBehaviour {
    private ScrollRect scrollRect;

    public float speed = 5.0f;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    // Update is called once per frame
    void Update() 
    {
        // Larger speed means slower scrolling; speed 5 takes about five seconds per pass.
        scrollRect.horizontalNormalizedPosition += Time.deltaTime / speed;
        if (scrollRect.horizontalNormalizedPosition >= 0.999)
        {
            scrollRect.horizontalNormalizedPosition = 0;
        }
    }
}
