// The start: it does the engine's part and no more. It builds the first scenes from the game's
// real classes, loads "Loading" and ticks frames until the game quits.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Fixed step of one sixtieth of a second handed to every Tick, so game time advances by the
	/// same amount each frame whatever the real elapsed time.
	/// </summary>
	const float FrameTime = 1f / 60f;
	/// <summary>
	/// 60 * 60 = 3600 frames, which is 60 seconds of game time at FrameTime; it caps the loop when
	/// the game never requests a quit.
	/// </summary>
	const int MaxFrames = 60 * 60;

	public static int Main()
	{
		// Both builders are registered before LoadScene, so the "Loading" name resolves now and a
		// later load of "Menu" finds BuildMenu.
		StandIn.RegisterScene("Loading", BuildLoading);
		StandIn.RegisterScene("Menu", BuildMenu);
		StandIn.LoadScene("Loading");

		int frames = 0;
		// The loop ends on whichever comes first, a quit request or the frame cap; the message
		// below tells which, and 0 is returned either way.
		while (!StandIn.QuitRequested && frames < MaxFrames)
		{
			StandIn.Tick(FrameTime);
			frames++;
		}
		Console.WriteLine(StandIn.QuitRequested ? "Host: the game quit after " + frames + " frames" : "Host: stopped after " + frames + " frames");
		return 0;
	}

	static void BuildLoading()
	{
		GameObject root = new GameObject("Canvas");
		// The root stays inactive until every reference is wired, because Unity defers Awake on
		// components of inactive objects until activation.
		root.SetActive(false);
		MenuManager menuManager = AddMenuManager(root);
		MenuLoading loading = Child(root, "MenuLoading").AddComponent<MenuLoading>();
		loading.labelText = Child(loading.gameObject, "Label").AddComponent<Text>();
		menuManager.intialMenu = loading;
		root.SetActive(true);
	}

	static void BuildMenu()
	{
		GameObject root = new GameObject("Canvas");
		root.SetActive(false);
		MenuManager menuManager = AddMenuManager(root);

		Background background = Child(root, "Background").AddComponent<Background>();
		background.backgroundMain = Child(background.gameObject, "BackgroundMain").AddComponent<Image>();
		background.background = Child(background.gameObject, "BackgroundOther").AddComponent<Image>();

		GameObject mainObject = Child(root, "MenuMain");
		// The AudioSource is added before MenuMain, so it already sits on the same object when
		// MenuMain is attached.
		mainObject.AddComponent<AudioSource>();
		MenuMain main = mainObject.AddComponent<MenuMain>();
		main.background = background;
		main.imageSoundOn = Child(mainObject, "SoundOn").AddComponent<Image>();
		main.imageSoundOff = Child(mainObject, "SoundOff").AddComponent<Image>();
		main.buttonPlay = Child(mainObject, "Play").AddComponent<Button>();
		main.buttonMoreGames = Child(mainObject, "MoreGames").AddComponent<Button>();
		main.buttonAudio = Child(mainObject, "Audio").AddComponent<Button>();
		main.backToMenus = new Menu[0];
		menuManager.intialMenu = main;
		root.SetActive(true);
	}

	/// <summary>
	/// Shared by both builders: a "MenuManager" child holding an AudioSource next to the
	/// MenuManager it returns.
	/// </summary>
	static MenuManager AddMenuManager(GameObject root)
	{
		GameObject managerObject = Child(root, "MenuManager");
		managerObject.AddComponent<AudioSource>();
		return managerObject.AddComponent<MenuManager>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// worldPositionStays false keeps the new object's local transform values instead of
		// adjusting them to hold its world position.
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
