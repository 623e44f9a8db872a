// Stand-in for UnityEngine.Rigidbody (3D body: keeps the angular velocity torque gives it; no 3D simulation).
using System;

namespace UnityEngine
{
	public enum ForceMode { Acceleration = 5 }

	public class Rigidbody : Component
	{
		public float maxAngularVelocity = 7f;
		[NonSerialized] public Vector3 angularVelocity;

		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			Vector3 w = angularVelocity + transform.rotation * torque * Time.fixedDeltaTime;
			angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
		}
	}
}
