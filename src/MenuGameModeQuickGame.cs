using UnityEngine;

/// <summary>
/// Team selection menu of the quick game modes; party mode opens it to configure its match-up.
/// </summary>
public class MenuGameModeQuickGame : Menu
{
}
