/*
 * Alternately scrolls the texture of the renderer's shared material up and down between offsets 0
 * and 0.5. It waits timeBetweenScroll seconds of unscaled time, then slides for half of scrollTime
 * in scaled time, then waits again and slides back.
 */
using UnityEngine;

public class Bande : MonoBehaviour {

	public bool scroll = false;
	public Material material;
	public float offsetY;
	public bool scrollDown;
	public float timeBetweenScroll = 3f;
	public float scrollTime = 1f;

	/// <summary>
	/// The first wait is 1 second, whatever timeBetweenScroll is set to.
	/// </summary>
	private float timeUntilScroll = 1f;

	void Start(){

		offsetY = 0f;
		material = GetComponent<MeshRenderer>().sharedMaterial;
		scrollDown = true;
	}

	// Update is called once per frame
	public void Update () {

		if(!scroll){

			timeUntilScroll -= Time.unscaledDeltaTime;
			if(timeUntilScroll < 0){
				timeUntilScroll = timeBetweenScroll;
				scroll = true;
			}
		}
		else{

			if(!scrollDown){
				
				offsetY -= Time.deltaTime / scrollTime;
				
				if(offsetY < 0){
					offsetY = 0;
				}
				
				
				material.mainTextureOffset = new Vector2(0.0f, offsetY);
				
				
				// The exact comparison works because the clamp above assigns exactly 0.
				if (offsetY == 0){
					scrollDown = true;
					scroll = false;
				}
				
				
			}
			else{
				
				offsetY += Time.deltaTime / scrollTime;
				
				if(offsetY > 0.5f){
					offsetY = 0.5f;
				}
				
				material.mainTextureOffset = new Vector2(0.0f, offsetY);
				
				if (offsetY == 0.5f){
					scrollDown = false;
					scroll = false;
				}
				
			}
		}
	}
}
