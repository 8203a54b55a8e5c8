/*
 * Moves the player's bike each frame. Update first reads the rigidbody's forward speed in mph,
 * then, only while in a level and not crashed, turns the inputs into a target speed, a turn, a
 * rigidbody velocity, a wheelie pitch and skid marks. It wraps the bike to the far side past the
 * map's edge. OnEnable clears the motion state for a fresh start. Speed, Steer, Wheelie,
 * BikeTouchingGround and Crashed are the values other components read or set.
 */
using UnityEngine;

public class BikeControl : MonoBehaviour
{
	#region Bike Settings
	/// <summary>
	/// The world wraps once |x| or |z| passes half this value, which is 1000 for the default of
	/// 2000.
	/// </summary>
	[Tooltip("The side of the square world, which wraps at its edges")]
	public float MapSize = 2000f;

	[Tooltip("mph on full throttle")]
	public float TopSpeed = 90f;
	public float NitroTopSpeed = 120f;

	[Tooltip("mph per second")]
	public float Acceleration = 15f;
	public float BrakeDeceleration = 40f;
	public float HandbrakeDeceleration = 25f;

	[Tooltip("Degrees per second at low speed")]
	public float TurnSpeed = 90f;
	public float WheelieAngle = 30f;

	[Tooltip("mph above which braking lays skid marks")]
	public float SkidMinSpeed = 10f;

	[Tooltip("Pitched up by the wheelie input")]
	public Transform BikeModel;

	[Tooltip("Where skid marks are laid")]
	public Transform RearWheel;

	public BikeSoundsClass BikeSounds = new BikeSoundsClass();
	public BikeAnimation SelfBikeAnimation;

	[System.Serializable]
	public class BikeSoundsClass
	{
		public AudioSource StingerSiren;
		public AudioSource WailSiren;
		public AudioSource YelpSiren;
	}
	#endregion
	#region Bike State
	/// <summary>
	/// Multiplying m/s by this gives mph: 10 m/s is about 22.4 mph.
	/// </summary>
	private const float MetresPerSecondToMph = 2.23694f;

	private Rigidbody SelfRigidbody;
	private Quaternion BikeModelRotation;
	private float WheelieAmount;
	/// <summary>
	/// This is -1 whenever the last frame laid no mark. Otherwise it holds what AddSkidMark
	/// returned, which is passed back on the next frame.
	/// </summary>
	private int LastSkidIndex = -1;
	// Signed forward speed in mph, negative when reversing.
	private float ForwardSpeed;

	// Speed in mph as the speedometer shows it, never negative.
	public float Speed { get { return Mathf.Abs(ForwardSpeed); } }
	public float Steer { get; private set; }
	public float Wheelie { get; private set; }
	public bool Crashed { get; set; }
	public bool BikeTouchingGround { get; set; }
	#endregion
	#region Unity Functions
	private void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
		// The rest rotation is saved so the wheelie pitch is applied on top of it and OnEnable can
		// restore it.
		BikeModelRotation = BikeModel.localRotation;
	}

	// The container is deactivated and reactivated when a level restarts.
	private void OnEnable()
	{
		ForwardSpeed = 0f;
		Steer = 0f;
		Wheelie = 0f;
		WheelieAmount = 0f;
		LastSkidIndex = -1;
		BikeModel.localRotation = BikeModelRotation;
	}

	private void Update()
	{
		// This runs even when not in a level or when crashed, so Speed always follows the
		// rigidbody's velocity along the bike's local z.
		ForwardSpeed = transform.InverseTransformDirection(SelfRigidbody.velocity).z * MetresPerSecondToMph;

		if (!ScreenManager.Instance.IsIngame() || Crashed)
			return;

		float DeltaTime = Time.deltaTime;
		float Accel = InputManager.Instance.GetAcceleration();
		float Handbrake = InputManager.Instance.GetHandbrake();
		float Nitro = InputManager.Instance.GetNitro();
		Steer = Mathf.Clamp(InputManager.Instance.GetHorizontalTurn(), -1f, 1f);
		Wheelie = InputManager.Instance.GetWheelie();

		// The flag is set once, on the first frame with any input that is not zero.
		if (!MissionManager.Instance.HasPlayerTouchedControlsInLevel && (Accel != 0f || Steer != 0f || Wheelie != 0f || Handbrake != 0f || Nitro != 0f))
			MissionManager.Instance.HasPlayerTouchedControlsInLevel = true;

		// Throttle aims at its share of the top speed, the brake slows down then reverses slowly.
		float TargetSpeed = (Accel >= 0f) ? TopSpeed * Accel : TopSpeed * 0.15f * Accel;
		// BrakeDeceleration applies only while moving forward with negative input; otherwise speed
		// changes at Acceleration.
		float Rate = (Accel < 0f && ForwardSpeed > 0f) ? BrakeDeceleration : Acceleration;
		// Below NitroTopSpeed, nitro overrides the throttle, aiming at 120 mph at twice the
		// acceleration.
		if (Nitro > 0f && ForwardSpeed < NitroTopSpeed)
		{
			TargetSpeed = NitroTopSpeed;
			Rate = Acceleration * 2f;
		}
		ForwardSpeed = Mathf.MoveTowards(ForwardSpeed, TargetSpeed, Rate * DeltaTime);
		// The handbrake pulls towards zero on top of the step above: at full handbrake and 0.02 s
		// per frame that is 0.5 mph per frame.
		ForwardSpeed = Mathf.MoveTowards(ForwardSpeed, 0f, HandbrakeDeceleration * Handbrake * DeltaTime);

		// Steering weakens towards the nitro top speed.
		transform.Rotate(0f, Steer * TurnSpeed * Mathf.Lerp(1f, 0.3f, Speed / NitroTopSpeed) * DeltaTime, 0f);

		// The rigidbody's velocity is replaced each frame. In the air the old vertical part is
		// kept so the bike still falls.
		Vector3 Velocity = transform.forward * (ForwardSpeed / MetresPerSecondToMph);
		if (!BikeTouchingGround)
			Velocity.y = SelfRigidbody.velocity.y;
		SelfRigidbody.velocity = Velocity;

		// The wheelie moves 2 units a second, so a full wheelie takes 0.5 s. Negative input is
		// clamped to no wheelie.
		WheelieAmount = Mathf.MoveTowards(WheelieAmount, Mathf.Clamp01(Wheelie), 2f * DeltaTime);
		BikeModel.localRotation = BikeModelRotation * Quaternion.Euler(-WheelieAngle * WheelieAmount, 0f, 0f);

		// A mark needs the ground, forward speed of at least SkidMinSpeed, and braking or the
		// handbrake. Its strength is the larger of -Accel and Handbrake.
		if (BikeTouchingGround && ForwardSpeed >= SkidMinSpeed && (Accel < 0f || Handbrake > 0f))
			LastSkidIndex = Skidmarks.Instance.AddSkidMark(RearWheel.position, transform.up, Mathf.Max(-Accel, Handbrake), LastSkidIndex);
		else
			LastSkidIndex = -1;

		// Past the map's edge the world wraps to the other side.
		Vector3 Position = transform.position;
		Vector3 Wrap = Vector3.zero;
		// At x = 1005 with MapSize 2000 the shift is -2000 on x, moving the bike to x = -995; z is
		// handled the same way.
		if (Mathf.Abs(Position.x) > MapSize / 2f)
			Wrap.x = -Mathf.Sign(Position.x) * MapSize;
		if (Mathf.Abs(Position.z) > MapSize / 2f)
			Wrap.z = -Mathf.Sign(Position.z) * MapSize;
		if (Wrap != Vector3.zero)
			GameManager.Instance.SeamlessTeleport(Wrap);
	}
	#endregion
}
