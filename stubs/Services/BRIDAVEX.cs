// Stands in for the BRIDAVEX vehicle physics package: the vehicle's controller, damage, audio and tyre effects.
using UnityEngine;

namespace BRIDAVEX
{
	public class VehicleController : MonoBehaviour
	{
		public float speed;

		Rigidbody m_rigidbody;

		void FixedUpdate()
		{
			if (m_rigidbody == null) m_rigidbody = GetComponent<Rigidbody>();
			if (m_rigidbody != null) speed = Vector3.Dot(m_rigidbody.velocity, transform.forward);
		}
	}

	public class VehicleDamage : MonoBehaviour
	{
		public float damage;

		public void Repair()
		{
			damage = 0f;
		}
	}

	public class VehicleAudio : MonoBehaviour { }
	public class TireMarksRenderer : MonoBehaviour { }
	public class TireParticleEmitter : MonoBehaviour { }
}
