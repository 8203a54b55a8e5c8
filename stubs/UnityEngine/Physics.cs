// Stand-in for Unity's physics: bodies move by their velocities, wheels push their body; no gravity, no collision detection; rays and sphere casts hit box colliders.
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
				// Impulse and VelocityChange both land here and add the force unscaled; Unity
				// divides an impulse by mass, so with mass 2 an impulse of 10 adds 5 to the
				// velocity there but 10 here.
				default: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
		/// <summary>
		/// position is ignored, so the force never turns the body; in Unity a force acting off the
		/// centre of mass also adds torque.
		/// </summary>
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

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		// The nearest box collider (active, enabled, not a trigger, on a layer of the mask) that the ray, widened by the radius, meets within
		// maxDistance; a box the cast starts in is not hit. The point is where the sphere touches the box's face.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool Hit = false;
			direction = direction.normalized;
			foreach (BoxCollider Box in Engine.LiveComponents<BoxCollider>())
			{
				if (!Box.enabled || Box.isTrigger || (layerMask & (1 << Box.gameObject.layer)) == 0) continue;
				Transform T = Box.transform;
				Vector3 O = T.InverseTransformDirection(origin - T.position), D = T.InverseTransformDirection(direction);
				Vector3 Size = Vector3.Scale(T.lossyScale, Box.size);
				float[] Os = { O.x, O.y, O.z }, Ds = { D.x, D.y, D.z }, Half = { Mathf.Abs(Size.x) / 2f + radius, Mathf.Abs(Size.y) / 2f + radius, Mathf.Abs(Size.z) / 2f + radius };
				float Enter = float.NegativeInfinity, Exit = Mathf.Infinity;
				int Face = -1;
				for (int i = 0; i < 3; i++)
				{
					if (Mathf.Abs(Ds[i]) < 1e-6f)
					{
						if (Mathf.Abs(Os[i]) > Half[i]) Exit = float.NegativeInfinity;
						continue;
					}
					float Near = (-Mathf.Sign(Ds[i]) * Half[i] - Os[i]) / Ds[i], Far = (Mathf.Sign(Ds[i]) * Half[i] - Os[i]) / Ds[i];
					if (Near > Enter) { Enter = Near; Face = i; }
					Exit = Mathf.Min(Exit, Far);
				}
				if (Enter < 0f || Enter > Exit || Enter > maxDistance || (Hit && Enter >= hitInfo.distance)) continue;
				float[] Normal = new float[3];
				Normal[Face] = -Mathf.Sign(Ds[Face]);
				hitInfo.distance = Enter;
				hitInfo.point = origin + direction * Enter - T.rotation * new Vector3(Normal[0], Normal[1], Normal[2]) * radius;
				Hit = true;
			}
			return Hit;
		}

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
