// Stand-in hook: runs the Physics2D stand-in's step in Engine's fixed step and clears its state on Engine.Reset.
namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void PhysicsStep(float dt) { Physics2D.Simulate(dt); }

		static partial void ResetPhysics() { Physics2D.ResetState(); }
	}
}
