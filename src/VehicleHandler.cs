using UnityEngine;
using BRIDAVEX;

/// <summary>
/// The BRIDAVEX components are cached in Awake, so Start and outside callers can rely on them.
/// </summary>
public class VehicleHandler : MonoBehaviour
{
	public Rigidbody SelfRigidbody { get; set; }
	public VehicleController SelfVehicleController { get; set; }
	public VehicleDamage SelfVehicleDamage { get; set; }
	public WaterCollisionHandler SelfWaterCollisionHandler { get; set; }
	public VehicleAudio SelfVehicleAudio { get; set; }
	public float CurrentSpeed { get; private set; }

	public AudioSource NitroLoop;

	private void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
		SelfVehicleController = GetComponent<VehicleController>();
		SelfVehicleDamage = GetComponent<VehicleDamage>();
		SelfWaterCollisionHandler = GetComponent<WaterCollisionHandler>();
		SelfVehicleAudio = GetComponent<VehicleAudio>();
	}

	private void Start()
	{
		// Each vehicle starts motionless and repaired.
		ResetVehicle();
	}

	// Use this to flip the car without teleporting it
	public void FlipVehicle()
	{
		// Motion is cleared before rotating so the flipped vehicle keeps no old spin. Position is
		// unchanged; only pitch and roll are zeroed.
		SelfRigidbody.velocity = Vector3.zero;
		SelfRigidbody.angularVelocity = Vector3.zero;

		// Apply yaw only
		float NewYDegree = GetFixedDegrees(transform.rotation.eulerAngles.y);
		transform.rotation = Quaternion.Euler(new Vector3(0.0f, NewYDegree, 0.0f));
	}

	// Use this to reset the vehicle after a crash
	public void ResetVehicle()
	{
		// Position is left as is; only motion is cleared and damage repaired.
		SelfRigidbody.velocity = Vector3.zero;
		SelfRigidbody.angularVelocity = Vector3.zero;

		Debug.Log("TODO: Make reset vehicle also teleport the vehicle back to spawn");

		RepairVehicle();
	}

	// Call on level start
	public void RepairVehicle()
	{
		SelfVehicleDamage.Repair();
	}

	// Use this to get the acceleration speed, or the ingame speed
	public float GetSpeed()
	{
		return SelfVehicleController.speed;
	}

	// Get the roll of the bike for special attacks
	public float GetRollDegrees()
	{
		return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.z);
	}

	// Get the pitch of the bike for special attacks
	public float GetPitchDegrees()
	{
		return GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.x);
	}

	// This gets the equalivant angle that centers around Y.
	// Normally 359 would be on the opposite direction to 1, this
	// fixes that
	public float GetFixedDegrees(float Angle)
	{
		while (Angle < 0.0f)
		{
			Angle += 360.0f;
		}

		while (Angle > 360.0f)
		{
			Angle -= 360.0f;
		}	
		
		if (Angle > 180.0f)
		{
			Angle -= 360.0f;
		}

		return Angle;
	}
}
