// Stand-in for UnityEngine.Rigidbody and ForceMode: velocity, forces (divided by the mass) and gravity integrated each
// fixed step (the engine's loop calls StepAll); no collisions.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public sealed class Rigidbody : Component
	{
		static readonly List<Rigidbody> live = new List<Rigidbody>();
		static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public Rigidbody() { live.Add(this); }

		public Vector3 velocity { get; set; }
		// Radians per second about the axis.
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;

		// A force or an impulse moves the body less the heavier it is.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += Change(force, mode) / (mode == ForceMode.Force || mode == ForceMode.Impulse ? mass : 1f);
		}

		// Inertia is 1.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			angularVelocity += Change(torque, mode);
		}

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force:
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				default: return v;
			}
		}

		internal static void StepAll(float dt)
		{
			live.RemoveAll(r => r.destroyed);
			foreach (Rigidbody r in live.ToArray())
			{
				if (r.isKinematic || r.gameObject == null || !r.gameObject.activeInHierarchy) continue;
				r.velocity += gravity * dt;
				r.angularVelocity *= Mathf.Clamp01(1f - 0.05f * dt);
				Transform t = r.transform;
				t.position += r.velocity * dt;
				Vector3 w = r.angularVelocity;
				if (w.sqrMagnitude > 0f)
					t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
			}
		}
	}
}
