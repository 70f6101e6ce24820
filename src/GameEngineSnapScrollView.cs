using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pages through the children of its ScrollRect's content horizontally, one page at a time.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class GameEngineSnapScrollView : MonoBehaviour
{
	public event Action<int, Transform> onPageChange;

	// Share of the remaining distance covered per second while moving to a page.
	private const float SNAP_SPEED = 10f;

	private List<Transform> pages = new List<Transform>();
	private int currentPage = -1;
	private float targetPosition;
	private bool isMoving = false;

	/// <summary>
	/// Takes the children of the ScrollRect's content as the pages; no page is current until the
	/// next ScrollTo.
	/// </summary>
	public void RebuildContent()
	{
		pages.Clear();
		Transform content = GetComponent<ScrollRect>().content;
		for (int i = 0; i < content.childCount; i++)
		{
			pages.Add(content.GetChild(i));
		}
		currentPage = -1;
		isMoving = false;
	}

	/// <summary>
	/// Moves to page index, at once or over the next frames, and raises onPageChange when that is
	/// another page. With no pages it does nothing.
	/// </summary>
	public void ScrollTo(int index, bool immediate)
	{
		if (pages.Count == 0)
		{
			return;
		}
		index = Mathf.Clamp(index, 0, pages.Count - 1);
		targetPosition = (pages.Count > 1) ? (float)index / (pages.Count - 1) : 0;
		isMoving = !immediate;
		if (immediate)
		{
			GetComponent<ScrollRect>().horizontalNormalizedPosition = targetPosition;
		}
		if (index != currentPage)
		{
			currentPage = index;
			if (onPageChange != null)
			{
				onPageChange(index, pages[index]);
			}
		}
	}

	private void Update()
	{
		if (!isMoving)
		{
			return;
		}
		ScrollRect scrollRect = GetComponent<ScrollRect>();
		float position = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, targetPosition, Mathf.Min(1f, Time.unscaledDeltaTime * SNAP_SPEED));
		if (Mathf.Abs(position - targetPosition) < 0.001f)
		{
			position = targetPosition;
			isMoving = false;
		}
		scrollRect.horizontalNormalizedPosition = position;
	}
}
