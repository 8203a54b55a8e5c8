/*
 * Reacts to the vehicle entering water-tagged triggers. Entry caps the speed at 5 and plays a
 * splash. The next in-game Update adds drag and reports the car destroyed once. Leaving the water,
 * disabling the component or calling VehicleResetWaterState clears the flags and the drag.
 */
using UnityEngine;

public class WaterCollisionHandler : MonoBehaviour
{
	Rigidbody SelfRigidbody;

	float EngineHydroLockPercent;

	public bool IsTouchingWater { get; set; }
	public bool HasScriptTriggered { get; set; }

	void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
	}
	
	public void VehicleResetWaterState()
	{
		IsTouchingWater = false;
		HasScriptTriggered = false;

		EngineHydroLockPercent = 0;
		SelfRigidbody.drag = 0;
		SelfRigidbody.angularDrag = 0;
	}

	void OnTriggerEnter(Collider HitCollider)
	{
		if (HitCollider.CompareTag("Water"))
		{
			OnWaterCollisionEnter(HitCollider.name);
		}
	}

	void OnTriggerExit(Collider HitCollider)
	{
		if (HitCollider.CompareTag("Water"))
		{
			OnWaterCollisionExit();
		}
	}

	public void OnWaterCollisionEnter(string DebugObjName = "")
	{
		IsTouchingWater = true;

		SelfRigidbody.velocity = Vector3.ClampMagnitude(SelfRigidbody.velocity, 5.0f);
		SoundManager.Instance.PlaySound(SoundManager.SoundList.WaterSplash, 1.0f, 1.0f);
	}

	public void OnWaterCollisionExit()
	{
		VehicleResetWaterState();
	}

	public void OnDisable()
	{
		VehicleResetWaterState();
	}
	
	void Update()
	{
		// HasScriptTriggered latches after the first report, so CarDestroyed is called once per
		// water contact until a reset; outside gameplay, the check waits.
		if (!ScreenManager.Instance.IsIngame() || HasScriptTriggered)
		{
			return;
		}

		if (IsTouchingWater)
		{
			SelfRigidbody.drag = 2.0f;
			SelfRigidbody.angularDrag = 1.5f;

			HasScriptTriggered = true;

			GameManager.Instance.CarDestroyed();
		}
	}
}
