using UnityEngine;

/// <summary>
/// Base of every menu shown by the GameEngineMenuManager. Opening activates the menu's object and
/// closing deactivates it; the OnMenu* calls let a menu react to each step.
/// </summary>
public class GameEngineMenu : MonoBehaviour
{
	public float openDelayTime = 0;
	[HideInInspector]
	public GameEngineMenu previousMenu;
	public GameObject initialSelectedGameObject;
	public bool dontShowNewsFeed = false;

	private bool isOpen = false;

	/// <summary>
	/// Opening activates the menu, calls OnMenuOpen then OnMenuOpened and selects
	/// initialSelectedGameObject; closing calls OnMenuClose then OnMenuClosed and deactivates the
	/// menu unless OnMenuClosed destroyed it. Setting the current state again does nothing.
	/// </summary>
	public bool IsOpen
	{
		get { return isOpen; }
		set
		{
			if (value == isOpen)
			{
				return;
			}
			isOpen = value;
			if (value)
			{
				Debug.Log("GameEngineMenu: opening '" + name + "'");
				gameObject.SetActive(true);
				OnMenuOpen();
				OnMenuOpened();
				if (initialSelectedGameObject != null)
				{
					GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = initialSelectedGameObject;
				}
			}
			else
			{
				OnMenuClose();
				OnMenuClosed();
				if (this != null)
				{
					gameObject.SetActive(false);
				}
			}
		}
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnMenuShow()
	{
	}

	public virtual void OnMenuOpen()
	{
	}

	public virtual void OnMenuOpened()
	{
	}

	public virtual void OnMenuClose()
	{
	}

	public virtual void OnMenuClosed()
	{
	}

	public virtual void OnMenuPush()
	{
	}

	public virtual void OnMenuPushed()
	{
	}

	public virtual void OnMenuPop()
	{
	}

	public virtual void OnMenuPoped()
	{
	}
}
