using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps a fixed pool of 50 glitter objects and switches them on over time while isEmitting is set.
/// </summary>
public class GlitterManager : MonoBehaviour
{
	private const int MAX_CNT_GLITTER = 50;

	private const int STD_GLITTER_CHANCE = 4;

	public GameObject prefabGlitter;

	public bool isEmitting;

	private ArrayList glitters = new ArrayList(50);

	private int glitterChance = 10;

	private float activationDelta = 0.01f;

	private int lastActivatedIndex;

	private float collectedDeltaTime;

	private void Start()
	{
		this.isEmitting = true;
		this.collectedDeltaTime = 0f;
		this.InitGlitters();
		this.Reset();
	}

	private void Update()
	{
		if (this.isEmitting)
		{
			this.collectedDeltaTime += Time.deltaTime;
			// Time is banked and spent in 0.01 s steps, so each step gets one spawn roll whatever
			// the frame rate; the leftover below one step carries over.
			int num2 = (int)(this.collectedDeltaTime / this.activationDelta);
			for (int i = 0; i < num2; i++)
			{
				// glitterChance is 10, so each step has a 10 in 100 chance to spawn.
				if (UnityEngine.Random.Range(0, 100) < this.glitterChance)
				{
					GameObject inactiveGlitter = this.GetInactiveGlitter();
					// Null when the next pool slot is still in use; that roll is then lost rather
					// than searching further.
					if (inactiveGlitter != null)
					{
						inactiveGlitter.SetActive(true);
						Glitter component = inactiveGlitter.GetComponent<Glitter>();
						RectTransform component2 = base.gameObject.GetComponent<RectTransform>();
						inactiveGlitter.transform.SetParent(null);
						inactiveGlitter.transform.SetParent(base.gameObject.transform);
						// First sibling draws behind the other children of this panel.
						inactiveGlitter.transform.SetAsFirstSibling();
						// Size times this object's scale gives the spawn span and height; pieces
						// start at the top edge and stop 50 below.
						float maxX = component2.rect.width * base.transform.localScale.x;
						float actY = component2.rect.height * base.transform.localScale.y;
						component.Activate(0f, maxX, actY, -50f);
					}
				}
				this.collectedDeltaTime -= this.activationDelta;
			}
		}
	}

	private GameObject GetInactiveGlitter()
	{
		// Round-robin over the pool: only the next slot is checked, wrapping after index 49.
		this.lastActivatedIndex++;
		if (this.lastActivatedIndex >= 50)
		{
			this.lastActivatedIndex = 0;
		}
		GameObject gameObject = (GameObject)this.glitters[this.lastActivatedIndex];
		if (gameObject != null && !gameObject.activeSelf)
		{
			return gameObject;
		}
		return null;
	}

	private void InitGlitters()
	{
		// Pool size is hard-coded as 50 here and in the other loops, matching MAX_CNT_GLITTER.
		for (int i = 0; i < 50; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefabGlitter);
			this.glitters.Add(gameObject);
			gameObject.transform.SetParent(base.gameObject.transform);
		}
	}

	private void Reset()
	{
		this.DeactivateAllGlitter();
		this.isEmitting = true;
	}

	/// <summary>
	/// Assumes InitGlitters has filled all 50 slots first, as Start does.
	/// </summary>
	private void DeactivateAllGlitter()
	{
		for (int i = 0; i < 50; i++)
		{
			GameObject gameObject = (GameObject)this.glitters[i];
			gameObject.SetActive(false);
		}
	}
}
