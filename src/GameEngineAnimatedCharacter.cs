/*
 * Switches a character between animator-driven motion and physics ragdoll, and clones the
 * character under a parent with an animator attached. Awake packs the eleven body Rigidbodies into
 * ragdollBodyParts, and both EnableAnimation and EnableRagdoll walk that array. EnableAnimation
 * stops, freezes and disables the colliders of every assigned body and turns the animator on.
 * EnableRagdoll turns the animator off, hands the bodies back to physics and passes each one to
 * the delegate. isRagdoll and isAnimated are always set as opposite values.
 */
using UnityEngine;

public class GameEngineAnimatedCharacter : MonoBehaviour {

	// ----------------------------------------------------------------------------
	// NON ESSENTIAL PROPS
	[HideInInspector][SerializeField] private Transform bonePelvis;
	[HideInInspector][SerializeField] private Transform boneLeftHips;
	[HideInInspector][SerializeField] private Transform boneLeftKnee;
	[HideInInspector][SerializeField] private Transform boneLeftFoot;
	[HideInInspector][SerializeField] private Transform boneRightHips;
	[HideInInspector][SerializeField] private Transform boneRightKnee;
	[HideInInspector][SerializeField] private Transform boneRightFoot;
	[HideInInspector][SerializeField] private Transform boneLeftArm;
	[HideInInspector][SerializeField] private Transform boneLeftElbow;
	[HideInInspector][SerializeField] private Transform boneLeftHand;
	[HideInInspector][SerializeField] private Transform boneRightArm;
	[HideInInspector][SerializeField] private Transform boneRightElbow;
	[HideInInspector][SerializeField] private Transform boneRightHand;
	[HideInInspector][SerializeField] private Transform boneMiddleSpine;
	[HideInInspector][SerializeField] private Transform boneHead;
	[HideInInspector][SerializeField] private float strength;
	[HideInInspector][SerializeField] private float totalMass = 75f;
	public Rigidbody bodyPelvis;
	public Rigidbody bodyLeftHips;
	public Rigidbody bodyLeftKnee;
	public Rigidbody bodyRightHips;
	public Rigidbody bodyRightKnee;
	public Rigidbody bodyLeftArm;
	public Rigidbody bodyLeftElbow;
	public Rigidbody bodyRightArm;
	public Rigidbody bodyRightElbow;
	public Rigidbody bodyMiddleSpine;
	public Rigidbody bodyHead;
	public Transform transformLeftHand;
	public Transform transformRightHand;
	public Transform transformLeftFoot;
	public Transform transformRightFoot;

	/// <summary>
	/// Built in Awake in a fixed order, from pelvis at index 0 to head at index 10, so the toggle
	/// methods only ever see the eleven body fields; null entries for unassigned fields are
	/// skipped.
	/// </summary>
	[HideInInspector] public Rigidbody[] ragdollBodyParts;
	[HideInInspector] public Avatar avatar;

	public SkinnedMeshRenderer meshRenderer;

	public Animator parentAnimator;

	[HideInInspector] public bool isRagdoll;
	[HideInInspector] public bool isAnimated;

	[HideInInspector] public IGameEngineAnimatedCharacter characterDelegate;

	// ----------------------------------------------------------------------------
	// MONO-BEHAVIOUR
	
	// Method to set initial variable values, loading resources etc.
	public virtual void Awake()
	{
		this.isRagdoll = false;
		this.isAnimated = true;

		this.ragdollBodyParts = new Rigidbody[11];
		this.ragdollBodyParts[0] = this.bodyPelvis;
		this.ragdollBodyParts[1] = this.bodyLeftHips;
		this.ragdollBodyParts[2] = this.bodyLeftKnee;
		this.ragdollBodyParts[3] = this.bodyRightHips;
		this.ragdollBodyParts[4] = this.bodyRightKnee;
		this.ragdollBodyParts[5] = this.bodyLeftArm;
		this.ragdollBodyParts[6] = this.bodyLeftElbow;
		this.ragdollBodyParts[7] = this.bodyRightArm;
		this.ragdollBodyParts[8] = this.bodyRightElbow;
		this.ragdollBodyParts[9] = this.bodyMiddleSpine;
		this.ragdollBodyParts[10] = this.bodyHead;
		
		// Every character starts animated, with kinematic bodies and disabled colliders, until
		// EnableRagdoll is called.
		this.EnableAnimation();
	}

	// Use this for initialization
	public virtual void Start ()
	{
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		
	}

	// CLASS METHODS
	public virtual GameEngineAnimatedCharacter InstantiateCharacter(Transform parent, IGameEngineAnimatedCharacter animatedCharacterInterface, Vector3 position, Quaternion rotation, Animator animator)
	{
		GameEngineAnimatedCharacter character = null;

		if (animator != null)
		{
			// The animator is disabled while it takes this component's avatar and the clone is
			// made, then re-enabled and rebound once the clone is in place.
			animator.enabled = false;
			animator.avatar = avatar;
		}

		// Clones this component's own GameObject, so it is called on a prefab or template
		// instance. For an active object, Unity runs the clone's Awake inside Instantiate, so the
		// EnableAnimation call there still sees the copied parentAnimator and not the one assigned
		// below.
		character = ((GameObject)Instantiate(gameObject, position, rotation)).GetComponent<GameEngineAnimatedCharacter>();
		// parent must not be null, or this line throws.
		character.transform.SetParent(parent.transform);
		// Moves the clone to the first child slot of the parent.
		character.transform.SetAsFirstSibling();

		character.parentAnimator = animator;
		
		if (animator != null)
		{
			animator.enabled = true;
			// Rebind makes the animator resolve its bindings again against the hierarchy that now
			// holds the clone.
			animator.Rebind();
		}

		character.characterDelegate = null;
		// With no listener passed, the clone keeps a null delegate.
		if (animatedCharacterInterface != null)
		{
			character.characterDelegate = animatedCharacterInterface;
		}
	
		return character;
	}

	public virtual void EnableAnimation()
	{
		if (this.parentAnimator != null)
		{
			this.parentAnimator.enabled = true;
		}
		
		foreach (Rigidbody body in this.ragdollBodyParts)
		{
			if (body != null)
			{
				// Velocities are cleared before the bodies become kinematic, so leftover ragdoll
				// motion is dropped when animation takes over again.
				body.velocity = new Vector3(0f, 0f, 0f);
				body.angularVelocity = new Vector3(0f, 0f, 0f);
				body.isKinematic = true;
				// Each assigned body needs a Collider on the same GameObject; without one
				// GetComponent returns null and this line throws.
				body.GetComponent<Collider>().enabled = false;
			}
		}
		
		this.isRagdoll = false;
		this.isAnimated = true;
	}
	
	public virtual void EnableRagdoll()
	{
		this.isRagdoll = true;
		this.isAnimated = false;
		
		if (this.parentAnimator != null)
		{
			this.parentAnimator.enabled = false;
		}
		
		foreach (Rigidbody body in this.ragdollBodyParts)
		{
			if (body != null)
			{
				body.isKinematic = false;
				body.GetComponent<Collider>().enabled = true;
			
				if (this.characterDelegate != null)
				{
					// The delegate is called once per non-null body, after that body is already
					// dynamic with its collider on, so it can act on a live physics body.
					this.characterDelegate.EnableRagdollForBody(body, this);
				}
			}
		}
	}
}
