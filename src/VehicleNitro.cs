/*
 * Pushes the rigidbody along its local forward axis while a key is used. Impulse mode adds `value`
 * as one velocity change per press, in Update. Acceleration mode applies `value` every physics
 * step while the key is held, in FixedUpdate. Both skip the push once speed reaches maxVelocity.
 */
using UnityEngine;

public class VehicleNitro : MonoBehaviour {

	public enum Mode
	{
		Acceleration,
		Impulse
	};
	public Mode mode=Mode.Acceleration;

	private Rigidbody m_rigidbody;
	public float value=10.0f;
	public float maxVelocity=50.0f;
	public KeyCode key=KeyCode.N;

	// Use this for initialization
	void OnEnable () {
		m_rigidbody=GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
		if (mode==Mode.Impulse && Input.GetKeyDown(key))
		{
			if(m_rigidbody.velocity.magnitude<maxVelocity)
			{
				m_rigidbody.AddRelativeForce(Vector3.forward * value,ForceMode.VelocityChange);
			}
		}
	}

	void FixedUpdate()
	{
		if (mode==Mode.Acceleration && Input.GetKey(key))
		{
			if(m_rigidbody.velocity.magnitude<maxVelocity)
			{
				m_rigidbody.AddRelativeForce(Vector3.forward * value,ForceMode.Acceleration);
			}
		}
	}
}
