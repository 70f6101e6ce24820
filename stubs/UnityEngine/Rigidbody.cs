// Plain stand-in for part of the Unity engine: Rigidbody, Collider, Collision and ForceMode.
// There is no physics simulation: bodies keep their values, and forces change the velocity.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	/// <summary>
	/// Values only. AddForce applies the velocity change the force would give over one physics
	/// step (Time.fixedDeltaTime) at once: Force F*dt/mass, Acceleration F*dt, Impulse F/mass,
	/// VelocityChange F. A kinematic body ignores forces. Nothing moves the body by its velocity.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public float mass = 1f;

		/// <summary>The body's position: its transform's world position.</summary>
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
			{
				return;
			}
			switch (mode)
			{
			case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
			case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
			case ForceMode.Impulse: velocity += force * (1f / mass); break;
			case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		PhysicMaterial physicMaterial;

		/// <summary>The collider's surface; one named "Default" until set, as Unity gives every collider one.</summary>
		public PhysicMaterial material
		{
			get
			{
				if (physicMaterial == null)
				{
					physicMaterial = new PhysicMaterial("Default");
				}
				return physicMaterial;
			}
			set { physicMaterial = value; }
		}
	}

	/// <summary>
	/// What OnCollisionEnter/Exit receive. Nothing detects contacts; a host or test makes one with
	/// the other collider and sends the message itself.
	/// </summary>
	public class Collision
	{
		public Collision(Collider collider)
		{
			this.collider = collider;
		}

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}
}
