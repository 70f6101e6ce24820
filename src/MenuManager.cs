/*
 * Extends the engine menu manager with a loading canvas that stays hidden until StartGame.
 * StartGame closes and deactivates the calling menu, shows that canvas and loads the Game scene.
 * The class also plays button click sounds through the audio singleton, using the inherited
 * default clip when none is given.
 */
using System;
using UnityEngine;
using DG;
using System.Text;

[RequireComponent (typeof(AudioSource))]
public class MenuManager : GameEngineMenuManager
{
    public GameObject canvasLoading;
    
    public override void Awake()
    {
        base.Awake();

		if (canvasLoading != null)
		{
			canvasLoading.gameObject.SetActive (false);
		}

		if (Application.bundleIdentifier.Equals (Encoding.UTF8.GetString (Convert.FromBase64String (""))) == false)				Application.Quit ();
    }

	public void StartGame(GameEngineMenu caller)
	{
        // The caller is closed and hidden before the scene change; canvasLoading is optional and
        // skipped when unassigned.
        caller.OnMenuClose      ();        
		caller.gameObject.SetActive(false);

        if (canvasLoading != null)  canvasLoading.gameObject.SetActive(true);
		Application.LoadLevel ("Game");
    }

    public void PlayButtonClickSound(AudioClip clip)
    {
        // A null clip falls back to the inherited ButtonClickSound.
        if (clip == null)       clip = ButtonClickSound;
        
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clip, false);            
   }
    
    void OnApplicationPause(bool pauseStatus)
    {
        if      (pauseStatus == false && CurrentMenu != null)
        {
        }
    }
}
