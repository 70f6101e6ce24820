/*
 * Base menu that adds static checks for first free install, pro status and temporary ad removal,
 * each true when the engine says so or its static test int equals 1. The lifecycle overrides only
 * call the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : GameEngineMenu
{
	public static bool IsFirstInstallFree
	{
		get
		{
			return (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE) || (TestFirstInstallFree==1);
		}
	}
	public static bool IsAPro
	{
		get
		{
			return GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently || (TestIsAPro==1);
		}
	}
	public static bool IsAdsDisabledTemp
	{
		get
		{
			return GameEngineSingleton<GameEngineAds>.Instance.adsDisabledTemporarly || (TestIsAdsDisabledTemp==1);
		}
	}
	/// <summary>
	/// At 1, this makes IsFirstInstallFree true whatever the stored install type.
	/// </summary>
	static int TestFirstInstallFree = 1;
	static int TestIsAPro = 0;
	static int TestIsAdsDisabledTemp = 0;

	public override void OnMenuShow()
	{
		base.OnMenuShow();
    }

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
	}

	public override void OnMenuClose()
	{
		base.OnMenuClose();
	}
}
