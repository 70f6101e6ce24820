/*
 * Emits glitter from a fixed pool of 50 instances created from a prefab and parented under this
 * object. Update turns elapsed time into steps of 0.01 seconds, and each step has a 10% chance to
 * take the next pool slot in round-robin order. If that slot is free, the glitter is activated,
 * moved to the top of the draw order and launched across the object's scaled width from its scaled
 * top edge.
 */
using System;
using System.Collections;
using UnityEngine;

public class GlitterManager : MonoBehaviour
{
	private const int MAX_CNT_GLITTER = 50;

	private const int STD_GLITTER_CHANCE = 4;

	public GameObject prefabGlitter;

	public bool isEmitting;

	private ArrayList glitters = new ArrayList(MAX_CNT_GLITTER);

	private int glitterChance = 10;

	private float activationDelta = 0.01f;

	private int lastActivatedIndex;

	private float collectedDeltaTime;

	private void Start()
	{
		this.isEmitting = true;
		this.collectedDeltaTime = 0f;
		// The pool must exist before Reset, because deactivation reads every slot.
		this.InitGlitters();
		this.Reset();
	}

	private void Update()
	{
		if (this.isEmitting)
		{
			this.collectedDeltaTime += Time.deltaTime;
			// Any leftover time carries over to the next frame. For example, 0.035 s gives 3 steps
			// and keeps 0.005 s.
			int steps = (int)(this.collectedDeltaTime / this.activationDelta);
			for (int i = 0; i < steps; i++)
			{
				if (UnityEngine.Random.Range(0, 100) < this.glitterChance)
				{
					GameObject inactiveGlitter = this.GetInactiveGlitter();
					if (inactiveGlitter != null)
					{
						inactiveGlitter.SetActive(true);
						Glitter glitter = inactiveGlitter.GetComponent<Glitter>();
						RectTransform rectTransform = base.gameObject.GetComponent<RectTransform>();
						inactiveGlitter.transform.SetParent(null);
						inactiveGlitter.transform.SetParent(base.gameObject.transform);
						// Making it the first sibling puts the glitter behind the manager's other
						// children in UI draw order.
						inactiveGlitter.transform.SetAsFirstSibling();
						float maxX = rectTransform.rect.width * base.transform.localScale.x;
						float actY = rectTransform.rect.height * base.transform.localScale.y;
						// -50 is the y at which the glitter hides itself.
						glitter.Activate(0f, maxX, actY, -50f);
					}
				}
				this.collectedDeltaTime -= this.activationDelta;
			}
		}
	}

	private GameObject GetInactiveGlitter()
	{
		// The index is advanced before use, so the first call reads slot 1. If the next slot is
		// still active, the call returns null and that spawn is skipped rather than searching
		// further.
		this.lastActivatedIndex++;
		if (this.lastActivatedIndex >= MAX_CNT_GLITTER)
		{
			this.lastActivatedIndex = 0;
		}
		GameObject glitter = (GameObject)this.glitters[this.lastActivatedIndex];
		if (glitter != null && !glitter.activeSelf)
		{
			return glitter;
		}
		return null;
	}

	private void InitGlitters()
	{
		for (int i = 0; i < MAX_CNT_GLITTER; i++)
		{
			GameObject glitter = UnityEngine.Object.Instantiate<GameObject>(this.prefabGlitter);
			this.glitters.Add(glitter);
			glitter.transform.SetParent(base.gameObject.transform);
		}
	}

	private void Reset()
	{
		this.DeactivateAllGlitter();
		this.isEmitting = true;
	}

	private void DeactivateAllGlitter()
	{
		for (int i = 0; i < MAX_CNT_GLITTER; i++)
		{
			GameObject glitter = (GameObject)this.glitters[i];
			glitter.SetActive(false);
		}
	}
}
