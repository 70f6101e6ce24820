/*
 * Switches which UI menu is shown. ShowMenu replaces the current menu and can record a back link
 * for BackMenu, while PushMenu and PopMenu keep a stack of covered menus, which stay open but are
 * made non-interactive. CurrentMenu is the shared state every method reads and replaces. Start
 * must run before PushMenu or PopMenu because it creates the stack.
 */
using System;
using System.Text;
using UnityEngine;

public class GameEngineMenuManager : MonoBehaviour
{
    public GameEngineMenu CurrentMenu;
    public GameEngineMenu intialMenu;
    public float initalMenuOpenDelayTime;
    public AudioClip ButtonClickSound;

    private AudioSource audioSource;

    private System.Collections.Stack popMenus;

    virtual public void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // Decodes the Base64 constant and quits the application when the running bundle identifier
        // differs from it.
        if (!Application.bundleIdentifier.Equals(Encoding.UTF8.GetString(Convert.FromBase64String("com.zentalin.PewPewSkeeWebGame"))))
        {
            Application.Quit();
        }
    }

	// Use this for initialization
	virtual public void Start () {
        popMenus = new System.Collections.Stack();
        if (intialMenu)
        {
            ShowMenu(intialMenu, setPrevious: true,overrideOpenMenuTime: initalMenuOpenDelayTime);
        }

        
	}

    private void OpenMenu(GameEngineMenu menu, float overrideOpenMenuTime = -1f)
    {
        float openDelayTime = menu.openDelayTime;
        // -1 is the sentinel for "use the menu's own delay", so an override of 0 forces instant
        // opening.
        if (overrideOpenMenuTime != -1f)
        {
            openDelayTime = overrideOpenMenuTime;
        }

        if (openDelayTime != 0f)
        {
            // Invoke passes no arguments, so DelayedOpenMenu opens whatever menu is current when
            // the delay ends, which may not be this one if another was shown meanwhile.
            Invoke("DelayedOpenMenu", openDelayTime);
        }
        else
        {
            menu.IsOpen = true;
        }
    }

    public void ShowMenu(GameEngineMenu menu, bool setPrevious = true, float overrideOpenMenuTime = -1f)
    {
        GameEngineMenu previousMenu = CurrentMenu;
        // Reselecting the current menu does nothing and skips OnMenuShow as well.
        if (CurrentMenu == menu)
        {
            return;
        }

        if (CurrentMenu != null)
        {
            CurrentMenu.IsOpen = false;
        }

        CurrentMenu = menu;

        if (CurrentMenu)
        {
            CurrentMenu.gameObject.SetActive(true);
            CurrentMenu.gameObject.SetActive(true);
            if (setPrevious)
            {
                // BackMenu passes false here, so going back leaves the earlier back link in place
                // instead of pointing it at the menu just left.
                CurrentMenu.previousMenu = previousMenu;
            }
            CurrentMenu.gameObject.transform.SetAsLastSibling();
            OpenMenu(CurrentMenu, overrideOpenMenuTime);
        }

        if (menu != null)
        {
            menu.OnMenuShow();
        }
    }

    private void DelayedOpenMenu()
    {
        CurrentMenu.IsOpen = true;
    }

    public void BackMenu()
    {
        // A null previousMenu closes the current menu and leaves no menu current.
        ShowMenu(CurrentMenu.previousMenu, setPrevious: false);
    }

    public void PushMenu(GameEngineMenu menu)
    {
        if (menu == null)
        {
            return;
        }

        if (CurrentMenu != null)
        {
            // The covered menu is not closed, only made non-interactive until PopMenu restores it.
            popMenus.Push(CurrentMenu);
            CurrentMenu.OnMenuPush();
            if (CurrentMenu.GetComponent<CanvasGroup>() != null)
            {
                CurrentMenu.GetComponent<CanvasGroup>().interactable = false;
            }
        }
        GameEngineMenu lastMenu = CurrentMenu;
        CurrentMenu = menu;

        if (CurrentMenu)
        {
            CurrentMenu.gameObject.SetActive(true);
            CurrentMenu.gameObject.SetActive(true);
            // Pushed menus get no back link, so the way back is PopMenu.
            CurrentMenu.previousMenu = null;
            CurrentMenu.gameObject.transform.SetAsLastSibling();
            OpenMenu(CurrentMenu);
            if (lastMenu != null)
            {
                lastMenu.OnMenuPushed();
            }
        }
    }

    public void PopMenu()
    {
        GameEngineMenu lastMenu = null;
        if (popMenus.Count > 0)
        {
            lastMenu = popMenus.Pop() as GameEngineMenu;
        }

        if (lastMenu != null)
        {
            lastMenu.OnMenuPop();
        }

        if (CurrentMenu != null)
        {
            // With an empty stack, the current menu closes and CurrentMenu becomes null.
            CurrentMenu.IsOpen = false;
        }

        if (lastMenu != null)
        {
            CurrentMenu = lastMenu;
            if (CurrentMenu.GetComponent<CanvasGroup>() != null)
            {
                CurrentMenu.GetComponent<CanvasGroup>().interactable = true;
            }
            CurrentMenu.OnMenuPoped();
        }
        else
        {
            CurrentMenu = null;
        }
    }

    /// <summary>
    ///  This only works if there is only ONE Menu Manager for the game!
    /// </summary>
    public static GameEngineMenuManager globalMenuManager()
    {
        // Matches the exact GameObject name, and returns null when no such object exists or it
        // lacks this component.
        GameObject theMenuManagerGameObject = GameObject.Find("MenuManager");
        if (theMenuManagerGameObject != null)
        {
            GameEngineMenuManager theMenuManager = theMenuManagerGameObject.GetComponent<GameEngineMenuManager>();
            if (theMenuManager != null)
            {
                return theMenuManager;
            }
        }
        return null;
    }
}
