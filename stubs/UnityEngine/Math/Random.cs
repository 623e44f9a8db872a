// Stand-in for UnityEngine.Random (Unity's ranges over a seeded System.Random that Engine.Reset reseeds).
namespace UnityEngine
{
	public static class Random
	{
		const int Seed = 12345;
		/// <summary>
		/// With a fixed seed, each run draws the same numbers, unlike Unity's, which differ between
		/// runs.
		/// </summary>
		static System.Random rng = new System.Random(Seed);

		internal static void Reseed() { rng = new System.Random(Seed); }

		public static float value { get { return (float)rng.NextDouble(); } }

		public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) return minInclusive + (int)(rng.NextInt64((long)maxExclusive - minInclusive));
			if (minInclusive > maxExclusive) return minInclusive - (int)(rng.NextInt64((long)minInclusive - maxExclusive));
			return minInclusive;
		}

		public static int RandomRange(int min, int max) { return Range(min, max); }
	}
}
