// Stand-in for Unity's physics: bodies move by their velocities, wheels push their body; no gravity, no collision detection, casts hit nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 Velocity, AngularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, maxDepenetrationVelocity = 10f;
		public bool useGravity = true, isKinematic, detectCollisions = true;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public Vector3 centerOfMass;
		public int solverIterations = 6, solverVelocityIterations = 1;
		bool Sleeping;

		public Vector3 velocity { get { return Velocity; } set { Velocity = value; Sleeping = false; } }
		public Vector3 angularVelocity { get { return AngularVelocity; } set { AngularVelocity = value; Sleeping = false; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				default: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
		public void Sleep() { Velocity = AngularVelocity = Vector3.zero; Sleeping = true; }

		internal void Step(float dt)
		{
			if (isKinematic || Sleeping) return;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) Velocity.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) Velocity.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) Velocity.z = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotation) != 0) AngularVelocity = Vector3.zero;
			Velocity *= Mathf.Clamp01(1f - drag * dt);
			AngularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			transform.position += Velocity * dt;
			if (AngularVelocity.sqrMagnitude > 0f)
				transform.rotation = Quaternion.AngleAxis(AngularVelocity.magnitude * dt * Mathf.Rad2Deg, AngularVelocity.normalized) * transform.rotation;
		}
	}

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider { public Vector3 size = Vector3.one; }
	public class SphereCollider : Collider { }

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
	}

	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle, radius = 0.5f, suspensionDistance = 0.3f;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };

		// The world is flat ground under every wheel.
		public bool isGrounded { get { return enabled && gameObject.activeInHierarchy; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit { point = transform.position - transform.up * radius };
			return isGrounded;
		}
	}

	public class Collision
	{
		public GameObject gameObject { get; private set; }
		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }

		public Collision(GameObject other, Vector3 relativeVelocity)
		{
			gameObject = other;
			collider = other.GetComponent<Collider>();
			this.relativeVelocity = relativeVelocity;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }

		internal static void Simulate(float dt, List<Rigidbody> bodies, List<WheelCollider> wheels)
		{
			foreach (IGrouping<Rigidbody, WheelCollider> Car in wheels.Where(W => W.isGrounded && W.attachedRigidbody != null).GroupBy(W => W.attachedRigidbody))
				DriveWheels(Car.Key, Car.ToList(), dt);
			foreach (Rigidbody Body in bodies) Body.Step(dt);
		}

		// Wheel torque pushes the body along its heading, brakes hold it back and steered wheels turn it.
		static void DriveWheels(Rigidbody body, List<WheelCollider> wheels, float dt)
		{
			if (body.isKinematic) return;
			Transform T = body.transform;
			float Speed = Vector3.Dot(body.velocity, T.forward);
			float Push = 0f, Brake = 0f, Steer = 0f;
			int Steered = 0;
			foreach (WheelCollider W in wheels)
			{
				Push += W.motorTorque / W.radius;
				Brake += W.brakeTorque / W.radius;
				if (W.steerAngle != 0f) { Steer += W.steerAngle; Steered++; }
			}
			Speed += Push / body.mass * dt;
			Speed = Mathf.MoveTowards(Speed, 0f, Brake / body.mass * dt);
			if (Steered > 0) T.Rotate(Vector3.up, Speed * Mathf.Tan(Steer / Steered * Mathf.Deg2Rad) / 2.5f * Mathf.Rad2Deg * dt, Space.World);
			body.velocity = T.forward * Speed + Vector3.up * body.velocity.y;
		}
	}
}
