using UnityEngine;

/// <summary>
/// Season selection menu of the season game modes.
/// </summary>
public class MenuGameModeSeason : Menu
{
}
