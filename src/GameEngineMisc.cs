using UnityEngine;

/// <summary>
/// Small helpers.
/// </summary>
public class GameEngineMisc
{
	/// <summary>
	/// Whether value is one of the comma-separated items of list, spaces around items ignored. A
	/// null list matches nothing.
	/// </summary>
	public static bool CommaSeparatedStringMatches(string list, string value)
	{
		if (list == null)
		{
			return false;
		}
		foreach (string item in list.Split(','))
		{
			if (item.Trim() == value)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Destroys every child of parent: at once with immediate, else at the end of the frame. With
	/// detach the children leave parent first, so it has no children at once either way.
	/// </summary>
	public static void DestroyChildGameObjects(Transform parent, bool detach, bool immediate)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			GameObject child = parent.GetChild(i).gameObject;
			if (detach)
			{
				child.transform.SetParent(null);
			}
			if (immediate)
			{
				Object.DestroyImmediate(child);
			}
			else
			{
				Object.Destroy(child);
			}
		}
	}
}
