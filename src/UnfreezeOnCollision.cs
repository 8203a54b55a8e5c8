/*
 * Holds a rigidbody frozen without gravity until a Player-tagged collider hits it, then lets it
 * fall. Awake saves the spawn pose, hides the renderer and freezes the body; each re-enable
 * returns a triggered body to that pose. Before triggering, visibility switches collisions and
 * kinematic mode; after, only interpolation.
 */
using UnityEngine;

public class UnfreezeOnCollision : MonoBehaviour {

	private Rigidbody SelfRigidbody;
	private Renderer SelfRenderer;
	private Collider SelfCollider;
	private Vector3 SpawnPosition;
	private Quaternion SpawnRotation;
	private bool HasTriggered;

	void Awake () {
		SelfRigidbody = GetComponent<Rigidbody>();
		SelfRenderer = GetComponent<Renderer>();
		SelfCollider = GetComponent<Collider>();
		SpawnPosition = transform.position;
		SpawnRotation = transform.rotation;
		Hide();
		ResetObj(true);
	}
	
	public void ResetObj (bool InitCall = false) {
		// InitCall forces the freeze from Awake; OnEnable only resets a body that has been
		// triggered, so untouched ones keep their state.
		if(HasTriggered || InitCall) {
			HasTriggered = false;
			SelfRigidbody.useGravity = false;
			SelfRigidbody.constraints = RigidbodyConstraints.FreezeAll;
			if(InitCall == false) {
				transform.position = SpawnPosition;
				transform.rotation = SpawnRotation;
			} else {
				SelfRigidbody.solverIterations = 1;
				SelfRigidbody.solverVelocityIterations = 1;
			}
			SelfRigidbody.Sleep();
		}
	}

	void OnEnable () {
		ResetObj();
	}

	void OnCollisionEnter (Collision Obj) {
		if(HasTriggered == false) {
			if(Obj.collider.CompareTag("Player") == true) {
				SelfRigidbody.constraints = RigidbodyConstraints.None;
				SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				SelfRigidbody.useGravity = true;
				HasTriggered = true;
			}
		}
	}

	void OnBecameVisible () {
		if(HasTriggered == false) {
			SelfRigidbody.detectCollisions = true;
			SelfCollider.enabled = true;
			SelfRigidbody.isKinematic = false;
		} else {
			SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		}
	}

	/// <summary>
	/// Untriggered bodies out of view stop colliding, so they cannot be hit and released while
	/// unseen.
	/// </summary>
	void OnBecameInvisible () {
		if(HasTriggered == false) {
			SelfRigidbody.detectCollisions = false;
			SelfCollider.enabled = false;
			SelfRigidbody.isKinematic = true;
		} else {
			SelfRigidbody.interpolation = RigidbodyInterpolation.None;
		}
	}

	public void Hide () {
		SelfRenderer.enabled = false;
	}

	public void Show () {
		SelfRenderer.enabled = true;
	}

}
