/*
 * Forwards begin-drag, drag and end-drag events to every component in targets, casting each one to
 * the matching handler interface, but only after the pointer has moved past the thresholds. OnDrag
 * raises the forwarded begin itself when the real begin fell short of the threshold. OnEndDrag
 * forwards only if a begin was forwarded.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameEngineOnDragPropagator : MonoBehaviour,
IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public Component[] targets;

	public float threshold;
	public float thresholdHorizonal;
	public float thresholdVertical;

	private bool beginCalled;

	/// <summary>
	/// A threshold of zero or less is skipped, and every positive one must be met. For example,
	/// thresholdHorizonal 10 with a 6-pixel x move returns false.
	/// </summary>
	private bool IsThresholdReached(PointerEventData eventData)
	{

		if (thresholdHorizonal > 0)
		{
			if (System.Math.Abs(eventData.pressPosition.x - eventData.position.x) < thresholdHorizonal)
				return false;
		}

		if (thresholdVertical > 0)
		{
			if (System.Math.Abs(eventData.pressPosition.y - eventData.position.y) < thresholdVertical)
				return false;
		}

		if (threshold > 0)
		{
			if (Vector3.Distance(eventData.pressPosition, eventData.position) < threshold)
				return false;
		}
		
		return true;
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!IsThresholdReached(eventData))
			return;
		beginCalled = true;

		foreach (Component component in targets)
		{
			((IBeginDragHandler)component).OnBeginDrag(eventData);
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if (beginCalled)
		{
			foreach (Component component in targets)
			{
				((IEndDragHandler)component).OnEndDrag(eventData);
			}
		}

		beginCalled = false;
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if (!IsThresholdReached(eventData))
			return;

		if (!beginCalled)
		{
			OnBeginDrag(eventData);
		}

		foreach (Component component in targets)
		{
			((IDragHandler)component).OnDrag(eventData);
		}
	}
}
