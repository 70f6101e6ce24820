/*
 * Base for menu buttons: Start caches the player profile, finds the object named MenuManager and
 * routes the button's clicks to the virtual OnClicked, which subclasses override.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameMode : MonoBehaviour
{
	protected PlayerProfile playerProfile;
	protected Button button;
	protected MenuManager menuManager;

	public virtual void Start()	
	{
		playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		
		button = GetComponent<Button>();
		button.onClick.AddListener(() => OnClicked());
	}

	public virtual void OnClicked()
	{
	}
}
