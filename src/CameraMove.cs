/*
 * Moves the camera each frame in one of three modes: easing toward a transform set by TransformTo,
 * trailing an object set by Follow, or staying where it is. TransformTo and Follow each clear the
 * other's target, and Reset clears both and restores basePos and the rotation captured in Awake.
 * Every frame, the field of view is also chosen from the screen's aspect ratio.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {
	
	public GameObject follow;
	public GameObject maxLeft;
	public GameObject maxRight;
    public GameObject maxBottom;
    public GameObject maxTop;

	public Transform transformTo;
	private float transformTimer = 0f;

	private float shiftX = 0f;
	private float camY;
	private float camZ;

	public Vector3 basePos;
	
	private Quaternion orgRotation;

	private void Awake() {
		orgRotation = transform.rotation;
	}

	public void Reset() {
		// just set the camera/rotation to original position and reset all follows and transforms
		this.follow = null;
		this.transformTo = null;
		this.transform.position = basePos;
		this.transform.rotation = orgRotation;
	}

	public void TransformTo(Transform transformToCam) {
		this.transformTo = transformToCam;
		transformTimer = 0f;
		this.follow = null;
	}

	public void Follow(GameObject go, float shiftXpar, float camHeight, float camDistance) {
		this.follow = go;
		this.shiftX = shiftXpar;
		this.camY = camHeight;
		this.camZ = camDistance;
		this.transformTo = null;
        // Raises the height by how far the current field of view exceeds 10. For example, 11.5 on
        // a 4:3 screen adds 1.5.
        camY += GetComponent<Camera>().fieldOfView - 10f;
	}
	
	void Update() {

        float width = Screen.width;
        float height = Screen.height;
        float aspect = width / height;
        // 4:3 (1.33) gets 11.5, 3:2 (1.5) gets 11, and 16:10 (1.6) or 16:9 get 10.
        if ( aspect < 1.35f ) {
            GetComponent<Camera>().fieldOfView = 11.5f;
        }
        else if ( aspect < 1.6f ) {
            GetComponent<Camera>().fieldOfView = 11f;
        }
        else {
            GetComponent<Camera>().fieldOfView = 10f;
        }

        if (transformTo != null) {
			// The blend factor grows with transformTimer, so the easing speeds up over time. Once
			// 0.05 × timer reaches 1, the position snaps onto the target.
			transform.position = Vector3.Lerp(transform.position, transformTo.position, 0.05f * transformTimer);
			transform.rotation = Quaternion.Lerp(transform.rotation, transformTo.rotation, 0.04f * transformTimer);

			transformTimer += 0.01f * Game.deltaTimeFactor;
		} else {
            Vector3 destPos = Vector3.zero;

			// follow an object according to given parameters
			if (follow != null) {
                float x = follow.transform.position.x;
                float y = follow.transform.position.y;
                if ( y < 0f ) {
                    y = 0f;
                }

				// destPos is the offset from the current position to the goal. The goal's x is 0.9
				// of the object's x plus shiftX, and its height uses y clamped to zero or above.
				destPos = new Vector3(x * 0.9f,
				                                 camY + y * 0.3f,
				                                 camZ + follow.transform.position.z * 0.6f) - 
					new Vector3(transform.position.x,
					            transform.position.y,
					            transform.position.z);

				destPos.x += shiftX;

                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(GetComponent<Camera>());
                // Movement toward a bound is cancelled on that axis while the bound's renderer is
                // inside the view frustum. Each bound object therefore needs a Renderer.
                if ((destPos.x < 0f) && (GeometryUtility.TestPlanesAABB(planes, maxLeft.GetComponent<Renderer>().bounds))) {
                    destPos.x = 0;
                }
                else if ((destPos.x > 0f) && (GeometryUtility.TestPlanesAABB(planes, maxRight.GetComponent<Renderer>().bounds))) {
                    destPos.x = 0;
                }

                if ((destPos.z < 0f) && (GeometryUtility.TestPlanesAABB(planes, maxBottom.GetComponent<Renderer>().bounds))) {
                    destPos.z = 0;
                }
                if ((destPos.z > 0f) && (GeometryUtility.TestPlanesAABB(planes, maxTop.GetComponent<Renderer>().bounds))) {
                    destPos.z = 0;
                }
            }

            // Offsets shorter than about 0.22 units are ignored. Larger offsets close 3.5% of the
            // gap per frame, scaled by Game.deltaTimeFactor.
            if ( destPos.sqrMagnitude > 0.05f ) {
                destPos *= 0.035f;
                destPos *= Game.deltaTimeFactor;
                transform.position = transform.position + destPos;
            }
		}
	}
}
