/*
 * Runs a small state machine during the first scene. It starts in Initializing, where each Update
 * asks the menu manager to show this menu. OnMenuOpen then moves it to Welcome, which starts the
 * Patch download on the next frame. The menu scene loads when Patch reports that it is no longer
 * downloading, or once five seconds have passed in DownloadPatch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// runs when first loads
public class MenuLoading : Menu
{
	/// <summary>
	/// Current step of the loading sequence; each State method resets stateTime when it enters its
	/// state.
	/// </summary>
	private enum State
	{
		Initializing = 0,
		Welcome, 
		DownloadPatch,
		DownloadOBB,
	};
	
	private MenuManager menuManager;
	
	public Text labelText;
	
	public bool loading;

	
	public bool downloadStarted;
	
	/// <summary>
	/// Seconds spent in the current state; DownloadPatch uses it as a timeout.
	/// </summary>
	public float stateTime;

	public string expansionPath;
	public string obbPath;
	public string androidExpPath;
	public string androidMainPath;

	public bool downloadedOBBFile = false;
	
	private State state;
	


	private void StateInitializing()
	{
		Debug.Log("StateInitializing");

		stateTime = 0;
		state = State.Initializing;

		labelText.text = "Initializing...";
	}

	private void StateWelcome()
	{
		stateTime = 0;
		state = State.Welcome;
	}

	/// <summary>
	/// Goes straight to Welcome, so DownloadOBB is never entered as a state.
	/// </summary>
	private void StateDownloadOBB()
		{
			StateWelcome();
	}

	private void StateDownloadPatch()
	{
		Debug.Log("StateDownloadPatch");
		
		stateTime = 0;
		state = State.DownloadPatch;
		
		labelText.text = "Downloading updates...";

		// Creates the Patch singleton, which Update then checks through isDownloading and
		// hasDownloaded.
		GameEngineSingleton<Patch>.Initialize();
	}
	

	
	public override void Awake()
	{
		base.Awake();
		
		// Set before anything is shown, so this menu opens without the news feed.
		dontShowNewsFeed = true;
		
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		
		gameObject.SetActive(true);


		StateInitializing();
	}


	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		StateDownloadOBB();
	}
	
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
	}



	private void LoadGame()
	{
		Application.LoadLevel("Menu");
	}


	
	/// <summary>
	/// Checks every half second until GooglePlayDownloader gives a main OBB path, then loads that
	/// file through WWW and, if it succeeds, loads the Loading scene.
	/// </summary>
	IEnumerator LoadOBBFileFromCache()
	{
		do
		{
			yield return new WaitForSeconds(0.5f);
			androidMainPath = GooglePlayDownloader.GetMainOBBPath(androidExpPath);
			
		} while (androidMainPath == null);
			
		string uri = "file://" + androidMainPath;
		
		WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
		yield return www;
		if (www.error != null)
		{
			Debug.Log("Failed to load downloaded OBB File " + www.error);
		}
		else
		{
			Application.LoadLevel("Loading");
		}			
	}
	
	public override void Update()
	{
		stateTime += Time.deltaTime;

		if(state == State.Initializing)
		{
			// Called every frame while the state is Initializing; the state only leaves
			// Initializing through OnMenuOpen.
			menuManager.ShowMenu(this, false, -1.0f);
		}

		if(state == State.Welcome)
		{
		
			StateDownloadPatch();

		}



		if(state == State.DownloadOBB)
		{
		
		}


		if(state == State.DownloadPatch)
		{
			// After 5 seconds the game loads whether or not the patch has finished.
			if(stateTime > 5.0f)
			{
				Debug.Log("MenuLoading: Download Patch timed out");
				LoadGame();
			}

			// A finished download loads the game whether or not it succeeded; the outcome is only
			// logged.
			if(GameEngineSingleton<Patch>.Instance.isDownloading == false)
			{
				if(GameEngineSingleton<Patch>.Instance.hasDownloaded == true)
				{
					Debug.Log("MenuLoading: Patch downloaded");
				}
				else
				{
					Debug.Log("MenuLoading: Patch failed to download");
				}

				LoadGame();

			}
		}

		
	}
}
