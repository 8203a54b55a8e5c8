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
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void Sleep() { Velocity = AngularVelocity = Vector3.zero; Sleeping = true; }
		public void WakeUp() { Sleeping = false; }
		public bool IsSleeping() { return Sleeping; }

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
		public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial sharedMaterial;
		public PhysicMaterial material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 2f; }
	public class MeshCollider : Collider { public bool convex; }

	public struct WheelFrictionCurve
	{
		public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point, normal, forwardDir, sidewaysDir;
		public float force, forwardSlip, sidewaysSlip;
		public Collider collider;
	}

	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle, radius = 0.5f, suspensionDistance = 0.3f, mass = 20f, rpm;
		public Vector3 center;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };

		// The world is flat ground under every wheel.
		public bool isGrounded { get { return enabled && gameObject.activeInHierarchy; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit { point = transform.position - transform.up * radius, normal = Vector3.up, collider = this };
			return isGrounded;
		}

		public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position; quat = transform.rotation; }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public GameObject gameObject { get; private set; }
		public Collider collider { get; private set; }
		public Rigidbody rigidbody { get; private set; }
		public Transform transform { get { return gameObject.transform; } }
		public Vector3 relativeVelocity { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public int contactCount { get { return contacts.Length; } }
		public ContactPoint GetContact(int index) { return contacts[index]; }

		public Collision(GameObject other, Vector3 relativeVelocity)
		{
			gameObject = other;
			collider = other.GetComponent<Collider>();
			rigidbody = other.GetComponentInParent<Rigidbody>();
			this.relativeVelocity = relativeVelocity;
			contacts = new[] { new ContactPoint { point = other.transform.position, normal = relativeVelocity.normalized, otherCollider = collider } };
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) { hitInfo = new RaycastHit(); return false; }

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
				W.rpm = Speed / (2f * Mathf.PI * W.radius) * 60f;
			}
			Speed += Push / body.mass * dt;
			Speed = Mathf.MoveTowards(Speed, 0f, Brake / body.mass * dt);
			if (Steered > 0) T.Rotate(Vector3.up, Speed * Mathf.Tan(Steer / Steered * Mathf.Deg2Rad) / 2.5f * Mathf.Rad2Deg * dt, Space.World);
			body.velocity = T.forward * Speed + Vector3.up * body.velocity.y;
		}
	}
}
