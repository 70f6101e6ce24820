/*
 * Animates one falling glitter particle that a pool owner starts through Activate and that hides
 * itself when done. Activate places it at a random x on a given height, gives it a random colour,
 * fall, drift, spin and size, and stores the y at which it ends. Update then moves and spins it
 * each frame by time-scaled speeds and pulses its y scale, until it reaches that y and calls
 * SetActive(false), which returns it to the owner's pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Glitter : MonoBehaviour
{
	private enum ScaleMode
	{
		Grow,
		Shrink
	}

	private SpriteRenderer spriteRenderer;

	private float deactivationY;

	private float sideX;

	private float fallSpeed;

	private float sideSpeed;

	private float rotationChange;

	private float baseScale = 1f;

	private float scaleSpeed = 1f;

	private Glitter.ScaleMode scaleMode = Glitter.ScaleMode.Shrink;

	private void Start()
	{
	}

	private void Update()
	{
		Vector3 position = base.transform.position;
		// The check runs before moving, so the frame that crosses the limit still draws and the
		// next frame hides the object.
		if (position.y <= this.deactivationY)
		{
			this.Deactivate();
		}
		else
		{
			position.y += this.fallSpeed * Time.deltaTime;
			position.x += this.sideSpeed * Time.deltaTime;
			base.transform.position = position;
			base.transform.Rotate(new Vector3(0f, 0f, this.rotationChange * Time.deltaTime));
			Vector3 localScale = base.transform.localScale;
			// The y scale changes by a fixed step each frame, not scaled by time. When a step
			// would cross a bound, the mode flips and the scale is left unchanged for that frame.
			// For example, with baseScale 0.9 and step 0.2 it shrinks through 0.7, 0.5, 0.3 and
			// 0.1, then flips to Grow, because -0.1 is below 0.05.
			switch (this.scaleMode)
			{
			case Glitter.ScaleMode.Grow:
				localScale.y += this.scaleSpeed;
				if (localScale.y > this.baseScale)
				{
					this.scaleMode = Glitter.ScaleMode.Shrink;
				}
				else
				{
					base.transform.localScale = localScale;
				}
				break;
			case Glitter.ScaleMode.Shrink:
				localScale.y -= this.scaleSpeed;
				if (localScale.y < 0.05)
				{
					this.scaleMode = Glitter.ScaleMode.Grow;
				}
				else
				{
					base.transform.localScale = localScale;
				}
				break;
			}
		}
	}

	public void Activate(float minX, float maxX, float actY, float deacY)
	{
		float x = UnityEngine.Random.Range(minX, maxX);
		base.transform.position = new Vector3(x, actY);
		Image image = base.GetComponent<Image>();
		// Range with ints excludes the upper bound, so colorChoice is 0, 1 or 2 and one colour
		// branch always runs.
		int colorChoice = UnityEngine.Random.Range(0, 3);
		if (colorChoice == 0)
		{
			image.color = new Color32(byte.MaxValue, 0, 0, 222);
		}
		else if (colorChoice == 1)
		{
			image.color = new Color32(50, 50, byte.MaxValue, 222);
		}
		else if (colorChoice == 2)
		{
			image.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 222);
		}
		// The fall and drift speeds below are multiplied by a factor derived from the start height
		// actY.
		float speedFactor = GameEngineMath.ScaleValueWithSource(actY, 320f, 640f, 0.5f, 1f);
		// The int overload gives whole degrees per second from -60 to 59.
		this.rotationChange = UnityEngine.Random.Range(-60, 60);
		this.fallSpeed = UnityEngine.Random.Range(-220f, -170f) * speedFactor;
		this.sideSpeed = UnityEngine.Random.Range(-100f, 100f) * speedFactor;
		this.baseScale = UnityEngine.Random.Range(0.7f, 1f);
		base.transform.localScale = new Vector3(this.baseScale, this.baseScale, this.baseScale);
		this.scaleMode = Glitter.ScaleMode.Shrink;
		// The step per frame lies between 0.12 and 0.22.
		this.scaleSpeed = UnityEngine.Random.Range(6f, 11f) * 0.02f;
		this.deactivationY = deacY;
		this.sideX = maxX;
	}

	private void Deactivate()
	{
		base.gameObject.SetActive(false);
	}
}
