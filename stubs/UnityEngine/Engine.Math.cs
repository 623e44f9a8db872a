// Stand-in for the engine's math reset: reseeds UnityEngine.Random so every run starts alike.
namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void ResetMath() { Random.Reseed(); }
	}
}
