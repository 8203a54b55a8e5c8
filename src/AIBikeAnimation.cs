/*
 * Drives a bike rider's Animator from the bike's NavAgentTest state and turns the rider into a
 * ragdoll on a crash. Awake starts the rider with its physics bodies kinematic and its colliders
 * off. Each LateUpdate smooths the steering and grounded values and writes them, with speed and
 * vertical input, into the animator parameters. OnAnimatorIK pins the hands and feet to the
 * IKPoints transforms. DoCrash detaches the rider, enables the ragdoll and disables the Animator,
 * which stops both LateUpdate and OnAnimatorIK from doing further work.
 */
using UnityEngine;
public class AIBikeAnimation : MonoBehaviour {
	private Animator SelfAnimator;
	public bool IKActive;
	public IKPointsClass IKPoints;

	public Transform SelfBike;
	public Transform Player;
	public Transform EventPoint;
	public Transform Pelvis;
	public Rigidbody PelvisRigidbody;
	public AudioSource CrashSound;

	private Rigidbody BikeRigidbody;
	private NavAgentTest BikeScript;

	private Vector3 SelfPosition;
	private Quaternion SelfRotation;

	private float Steer;
	private float Speed;

	private float GroundedTime;
	private bool Grounded;

	void Awake () {
		BikeScript = SelfBike.GetComponent<NavAgentTest>();
		SelfAnimator = Player.GetComponent<Animator>();

		SelfPosition = Player.localPosition;
		SelfRotation = Player.localRotation;

		SetRagdollActive(false);

		BikeRigidbody = SelfBike.GetComponent<Rigidbody>();

	}

	/// <summary>
	/// Unparenting first lets the ragdoll fall on its own instead of moving with the bike.
	/// </summary>
	public void DoCrash () {
		CrashSound.GetComponent<AudioSource>().Play();
		Player.SetParent(null);

		SetRagdollActive(true);
		SelfAnimator.enabled = false;
	
		BikeScript.Crashed = true;
	}

	void LateUpdate () {
		// After DoCrash the Animator is off, so this also keeps the mission damage check below
		// from calling DoCrash a second time.
		if (SelfAnimator.enabled == false) {
			return;
		}

		if (Grounded) {
			Steer = BikeScript.InputHorizontal;
		} else {
			// While airborne, steering eases back to 0 at 10 units per second. From 1 it reaches 0
			// in 0.1 s.
			Steer = Mathf.MoveTowards(Steer, 0, Time.deltaTime*10);
		}

		if (!MissionManager.Instance.IsActiveFreeplay) {
			var TargetDamageInMission = MissionManager.Instance.GetMissionData().TargetDamage;
			// A TargetDamage of 0 or less turns the damage crash off for that mission.
			if (TargetDamageInMission > 0 && BikeScript.DamageAmount >= TargetDamageInMission) {
				DoCrash();
			}
		}

		if (BikeScript.Grounded) {
			Grounded = true;
			// GroundedTime debounces short hops. It drops by 10 per second from 2, so Grounded
			// stays true for about 0.2 s after the bike leaves the ground.
			GroundedTime = 2;
		} else {
			GroundedTime = Mathf.MoveTowards(GroundedTime, 0, Time.deltaTime*10);
			if (GroundedTime <= 0) {
				Grounded = false;
			}
		}

		Speed = Mathf.Abs(BikeScript.Speed);
		SelfAnimator.SetFloat("speed", Speed);
		SelfAnimator.SetFloat("right", Steer);
		SelfAnimator.SetBool("grounded", Grounded);
		SelfAnimator.SetFloat("wheelie", BikeScript.InputVertical);
	}

	void SetRagdollActive (bool Active) {
		// GetComponentsInChildren includes Player itself. Kinematic bodies follow the animation,
		// and maxDepenetrationVelocity of 1 limits how fast overlapping limbs are pushed apart.
		foreach (Rigidbody rb in Player.GetComponentsInChildren<Rigidbody>()) {
			rb.maxDepenetrationVelocity = 1;
			rb.isKinematic = !Active;
		}

		foreach (var Col in Player.GetComponentsInChildren<Collider>()) {
			Col.enabled = Active;
		}

	}

	void OnAnimatorIK() {
		if (SelfAnimator == null) {
			return;
		}
		if (SelfAnimator.enabled == false) {
			return;
		}
		if (IKActive) {
			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);

			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);

			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);

			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);

			if (IKPoints.LeftHand != null) {
				SelfAnimator.SetIKPosition(AvatarIKGoal.LeftHand, IKPoints.LeftHand.position);
				SelfAnimator.SetIKRotation(AvatarIKGoal.LeftHand, IKPoints.LeftHand.rotation);
			}

			if (Speed > -1) {
				if (IKPoints.RightHand != null) {
					SelfAnimator.SetIKPosition(AvatarIKGoal.RightHand, IKPoints.RightHand.position);
					SelfAnimator.SetIKRotation(AvatarIKGoal.RightHand, IKPoints.RightHand.rotation);
				}

				if (IKPoints.RightFoot != null) {
					SelfAnimator.SetIKPosition(AvatarIKGoal.RightFoot, IKPoints.RightFoot.position);
					SelfAnimator.SetIKRotation(AvatarIKGoal.RightFoot, IKPoints.RightFoot.rotation);
				}

				// The left foot target is only set while the bike's signed Speed is above 30.
				if (IKPoints.LeftFoot != null && BikeScript.Speed > 30) {
					SelfAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, IKPoints.LeftFoot.position);
					SelfAnimator.SetIKRotation(AvatarIKGoal.LeftFoot, IKPoints.LeftFoot.rotation);
				}
			}

		} else {
			// Only the right hand's weights are reset here.
			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0);
		}
	}

	[System.Serializable]
	public class IKPointsClass {
		public Transform RightHand;
		public Transform LeftHand;
		public Transform RightFoot;
		public Transform LeftFoot;
	}
}
