/*
 * On each press of the key, instantly adds `velocity` to the body's velocity along `direction`.
 * Normalizing makes the length of `direction` irrelevant.
 */
using UnityEngine;

namespace BRIDAVEX
{
	[RequireComponent(typeof(Rigidbody))]
	public class RigidbodyImpulse: MonoBehaviour
	{
		private Rigidbody m_rigidbody;
		public float velocity=6.0f;
		public Vector3 direction=Vector3.up;
		public KeyCode key=KeyCode.E;

		void OnEnable()
		{
			m_rigidbody=GetComponent<Rigidbody>();
		}

		void Update()
		{
			if(Input.GetKeyDown(key))
			{
				m_rigidbody.AddForce(direction.normalized*velocity,ForceMode.VelocityChange);
			}
		}
	}
}
