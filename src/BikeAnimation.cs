using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the rider's Animator from the player's BikeControl. On a crash the rider is thrown off to
/// ragdoll physics and the level restarts after RestartDelay seconds.
/// </summary>
public class BikeAnimation : MonoBehaviour
{
	#region Rider Data
	private Animator SelfAnimator;
	public bool IKActive;
	public AIBikeAnimation.IKPointsClass IKPoints;

	public Transform SelfBike;
	public Transform Player;
	public AudioSource CrashSound;
	public AudioSource PainSound;

	[Tooltip("Lean in degrees past which a street contact throws the rider")]
	public float StreetFallOffAngle = 70f;

	[Tooltip("Lean in degrees past which a PlayerEasierFallOff contact throws the rider")]
	public float EasierFallOffAngle = 45f;

	[Tooltip("mph above which hitting any other world object throws the rider")]
	public float CrashSpeed = 25f;

	[Tooltip("Seconds from a crash to the level restart")]
	public float RestartDelay = 2f;

	private BikeControl BikeScript;

	private Transform PlayerParent;
	private Vector3 SelfPosition;
	private Quaternion SelfRotation;

	private float Steer;
	private float GroundedTime;
	private bool Grounded;
	#endregion
	#region Unity Functions
	void Awake()
	{
		BikeScript = SelfBike.GetComponent<BikeControl>();
		SelfAnimator = Player.GetComponent<Animator>();

		PlayerParent = Player.parent;
		SelfPosition = Player.localPosition;
		SelfRotation = Player.localRotation;

		SetRagdollActive(false);
	}

	void LateUpdate()
	{
		if (SelfAnimator.enabled == false)
			return;

		// As on the AI rider: steer eases out in the air and grounded lingers 0.2 s after leaving the ground.
		Steer = Grounded ? BikeScript.Steer : Mathf.MoveTowards(Steer, 0, Time.deltaTime * 10);

		if (BikeScript.BikeTouchingGround)
		{
			Grounded = true;
			GroundedTime = 2;
		}
		else
		{
			GroundedTime = Mathf.MoveTowards(GroundedTime, 0, Time.deltaTime * 10);
			if (GroundedTime <= 0)
				Grounded = false;
		}

		SelfAnimator.SetFloat("speed", BikeScript.Speed);
		SelfAnimator.SetFloat("right", Steer);
		SelfAnimator.SetBool("grounded", Grounded);
		SelfAnimator.SetFloat("wheelie", BikeScript.Wheelie);
	}

	void OnAnimatorIK(int LayerIndex)
	{
		if (SelfAnimator == null || SelfAnimator.enabled == false)
			return;

		SetIKGoal(AvatarIKGoal.LeftHand, IKPoints.LeftHand);
		SetIKGoal(AvatarIKGoal.RightHand, IKPoints.RightHand);
		SetIKGoal(AvatarIKGoal.RightFoot, IKPoints.RightFoot);
		// The left foot is only pinned above 30 mph.
		SetIKGoal(AvatarIKGoal.LeftFoot, BikeScript.Speed > 30 ? IKPoints.LeftFoot : null);
	}
	#endregion
	#region Crash Functions
	/// <summary>
	/// Street contacts throw the rider past StreetFallOffAngle of lean, PlayerEasierFallOff ones past
	/// EasierFallOffAngle, anything else when hit faster than CrashSpeed.
	/// </summary>
	public void OnBikeCrash(bool IsStreet, Collider Col, bool EasierFallOff)
	{
		if (BikeScript.Crashed || !ScreenManager.Instance.IsIngame())
			return;

		float Lean = Mathf.Abs(Mathf.DeltaAngle(0f, SelfBike.eulerAngles.z));
		bool IsCrash = IsStreet ? Lean > StreetFallOffAngle : EasierFallOff ? Lean > EasierFallOffAngle : BikeScript.Speed > CrashSpeed;
		if (IsCrash)
			DoCrash();
	}

	void DoCrash()
	{
		CrashSound.Play();
		Player.SetParent(null);

		SetRagdollActive(true);
		SelfAnimator.enabled = false;

		BikeScript.Crashed = true;
		StartCoroutine(RestartAfterCrash());
	}

	IEnumerator RestartAfterCrash()
	{
		yield return new WaitForSeconds(RestartDelay);
		VehicleManager.Instance.FlipVehicle();
	}

	public void PlayPainSound()
	{
		PainSound.Play();
	}

	public void Respawn()
	{
		// A bike never activated has not woken, and its rider has never left it.
		if (SelfAnimator == null)
			return;

		StopAllCoroutines();
		Player.SetParent(PlayerParent);
		Player.localPosition = SelfPosition;
		Player.localRotation = SelfRotation;

		SetRagdollActive(false);
		SelfAnimator.enabled = true;
		BikeScript.Crashed = false;
	}
	#endregion
	#region Ragdoll & IK
	/// <summary>
	/// True makes the limbs physics bodies with colliders, false kinematic with colliders off.
	/// </summary>
	void SetRagdollActive(bool Active)
	{
		foreach (Rigidbody Body in Player.GetComponentsInChildren<Rigidbody>())
		{
			Body.maxDepenetrationVelocity = 1;
			Body.isKinematic = !Active;
		}

		foreach (Collider Col in Player.GetComponentsInChildren<Collider>())
		{
			Col.enabled = Active;
		}
	}

	void SetIKGoal(AvatarIKGoal Goal, Transform Point)
	{
		float Weight = (IKActive && Point != null) ? 1 : 0;
		SelfAnimator.SetIKPositionWeight(Goal, Weight);
		SelfAnimator.SetIKRotationWeight(Goal, Weight);
		if (Weight > 0)
		{
			SelfAnimator.SetIKPosition(Goal, Point.position);
			SelfAnimator.SetIKRotation(Goal, Point.rotation);
		}
	}
	#endregion
}
