// Stand-in for UnityEngine's 2D joints (settings kept; no joint solving; enableCollision false stops contacts between the two bodies).
namespace UnityEngine
{
	public struct JointAngleLimits2D
	{
		public float min;
		public float max;
	}

	public abstract class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
		public bool enableCollision;
	}

	public abstract class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor;
		public Vector2 connectedAnchor;
		public bool autoConfigureConnectedAnchor = true;
	}

	public class DistanceJoint2D : AnchoredJoint2D
	{
		public bool autoConfigureDistance = true;
		public float distance = 1f;
		public bool maxDistanceOnly;
	}

	public class HingeJoint2D : AnchoredJoint2D
	{
		public bool useLimits;
		public JointAngleLimits2D limits;
	}

	public class FixedJoint2D : AnchoredJoint2D { }
}
