/*
 * Animates a collectable and handles its pickup. The collectable spins, bobs up and down, and its
 * beam fades as the active vehicle gets closer. When the player touches it, it tells
 * MissionManager and deactivates itself.
 */
using UnityEngine;
public class CollectableHandler : MonoBehaviour {
	public Transform MovableObject;
	public ParticleSystem BeamParticle;

	Vector3 CachedPosition;

	float RotationSpeed = 30;
	float SpinRotationAmount;

	float YMovementSpeed = 0.5f;
	float YMovementAmount;
	bool YMovingUp;

	float BeamParticleMaxAlpha;

	void OnEnable () {
		CachedPosition = transform.position;
		// Stores the beam's configured alpha as the ceiling for the fade.
		BeamParticleMaxAlpha = BeamParticle.main.startColor.color.a;
	}

	void Update () {

		SpinRotationAmount += Time.deltaTime*RotationSpeed;
		// The bob slows near its limits. At 0.25 the factor is 1 - 0.25/0.3 ≈ 0.17, and the
		// direction flips at ±0.25.
		YMovementAmount += Time.deltaTime*YMovementSpeed*((YMovingUp) ? 1 : -1)*(1-Mathf.Abs(YMovementAmount/0.3f));
		if (YMovementAmount >= 0.25f) {
			YMovingUp = false;
		}

		if (YMovementAmount <= -0.25f) {
			YMovingUp = true;
		}

		var Dist = Vector3.Distance(VehicleManager.Instance.GetActiveVehicle().SelfRigidbody.position, CachedPosition);
		MovableObject.localEulerAngles = new Vector3(0, SpinRotationAmount, 0);
		MovableObject.localPosition = Vector3.up*YMovementAmount;

		var ParticleMain = BeamParticle.main;
		var Col = ParticleMain.startColor;
		var ColValue = Col.color;
		// The beam is fully transparent at the collectable and reaches full alpha at 200 units or
		// more. At 100 units it is half.
		ColValue.a = Mathf.Clamp01(Dist/200)*BeamParticleMaxAlpha;
		Col.color = ColValue;
		ParticleMain.startColor = Col;
	}

	void OnTriggerEnter (Collider Col) {
		// OR-ing the layer's bit into PlayerLayer leaves the mask unchanged only when that layer
		// is already in it.
		if ((TrafficLaneManager.Instance.PlayerLayer | (1 << Col.gameObject.layer)) == TrafficLaneManager.Instance.PlayerLayer) {
			MissionManager.Instance.OnCollectableCollected();
			gameObject.SetActive(false);
		}
	}


}
