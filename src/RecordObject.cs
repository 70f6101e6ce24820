using System;
using UnityEngine;

/// <summary>
/// One object followed by the Recorder: its transform's position and rotation for every recorded
/// frame, and what SaveObjects keeps while a replay is shown.
/// </summary>
public class RecordObject
{
	[Flags]
	public enum RecordFlags
	{
		RecordDefaults = 0,
		RecordSpriteRendererActive = 1,
		SavePhysics = 2
	}

	public Transform transform;
	public RecordFlags recordFlags;

	/// <summary>
	/// Set by Recorder.AddObject only for RecordSpriteRendererActive, which also allocates
	/// spriteRendererActive.
	/// </summary>
	public SpriteRenderer spriteRenderer;
	public bool[] spriteRendererActive;

	public Vector3[] position = new Vector3[Defs.recordFrames];
	public Quaternion[] rotation = new Quaternion[Defs.recordFrames];

	public Vector3 savedPosition;
	public Quaternion savedRotation;
	public Vector3 savedPhysicsVelocity;
	public Vector3 savedPhysicsAngularVelocity;
}
