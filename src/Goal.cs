/*
 * Wobbles a goal net after a ball hits it. NetHit raises a target amplitude. Update grows the
 * amplitude toward that target, then clears the target and lets the amplitude decay. While the
 * amplitude is above zero, Update applies a sine offset to the back pieces' positions and a
 * matching stretch to the top and side pieces' scales. Start must cache the rest positions and
 * scales first, because every frame's offset is added to those cached values, not to the current
 * ones.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
	private float amplitude;

	private float amplitudeTarget;

	private float angle;

	public Transform netBack1;

	public Transform netBack2;

	public Transform netTop1;

	public Transform netTop2;

	public Transform netSide1;

	public Transform netSide2;

	public Transform netSide3;

	public Transform netSide4;

	private Vector3 netBack1Pos;

	private Vector3 netBack2Pos;

	private Vector3 netTop1Sca;

	private Vector3 netTop2Sca;

	private Vector3 netSide1Sca;

	private Vector3 netSide2Sca;

	private Vector3 netSide3Sca;

	private Vector3 netSide4Sca;

	private void Start()
	{
		this.amplitude = 0f;
		this.angle = 0f;
		this.netBack1Pos = this.netBack1.position;
		this.netBack2Pos = this.netBack2.position;
		this.netTop1Sca = this.netTop1.localScale;
		this.netTop2Sca = this.netTop2.localScale;
		this.netSide1Sca = this.netSide1.localScale;
		this.netSide2Sca = this.netSide2.localScale;
		this.netSide3Sca = this.netSide3.localScale;
		this.netSide4Sca = this.netSide4.localScale;
	}

	private void Update()
	{
		float deltaTimeFactor = Game.deltaTimeFactor;
		if (this.amplitude < this.amplitudeTarget)
		{
			// The amplitude can overshoot the target by one step, which is limited by the 0.35 cap
			// below.
			this.amplitude += 0.1f * deltaTimeFactor;
		}
		else
		{
			// Clearing the target once it is reached makes the following frames decay until the
			// net settles.
			this.amplitudeTarget = 0f;
			this.amplitude -= 0.008f * deltaTimeFactor;
		}
		if (this.amplitude > 0.35f)
		{
			this.amplitude = 0.35f;
		}
		else if (this.amplitude <= 0f)
		{
			this.amplitude = 0f;
			// Once settled, the net keeps the transforms from its last wobbling frame.
			return;
		}
		float shift = Mathf.Sin(this.angle) * this.amplitude;
		float stretch = shift * 5f;
		if (stretch < -0.5f)
		{
			stretch = -0.5f;
		}
		// The shift is mirrored for a goal on the left side, so both nets swing the same way
		// relative to the field.
		if (base.transform.position.x < 0f)
		{
			shift *= -1f;
		}
		this.netBack1.position = this.netBack1Pos + new Vector3(shift, 0f, 0f);
		this.netBack2.position = this.netBack2Pos + new Vector3(shift, 0f, 0f);
		this.netTop1.localScale = this.netTop1Sca + new Vector3(0f, stretch, 0f);
		this.netTop2.localScale = this.netTop2Sca + new Vector3(0f, stretch, 0f);
		this.netSide1.localScale = this.netSide1Sca + new Vector3(stretch, 0f, 0f);
		this.netSide2.localScale = this.netSide2Sca + new Vector3(stretch, 0f, 0f);
		this.netSide3.localScale = this.netSide3Sca + new Vector3(stretch, 0f, 0f);
		this.netSide4.localScale = this.netSide4Sca + new Vector3(stretch, 0f, 0f);
		this.angle += 0.6f * deltaTimeFactor;
	}

	public void NetHit(Ball ball)
	{
		float hitAmplitude = ball.speed * 0.01f;
		if (this.amplitudeTarget < 0.1f)
		{
			this.angle = 0f;
		}
		// The new target is the larger of speed times 0.01 and the old target plus 0.05, capped at
		// 0.15. For example, a speed of 8 from rest gives 0.08, and a speed of 30 gives 0.15.
		if (hitAmplitude > this.amplitudeTarget)
		{
			this.amplitudeTarget = hitAmplitude;
		}
		else
		{
			this.amplitudeTarget += 0.05f;
		}
		this.amplitudeTarget = Mathf.Clamp(this.amplitudeTarget, 0f, 0.15f);
	}
}
