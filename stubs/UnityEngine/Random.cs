// Stand-in for UnityEngine.Random: seedable random numbers with Unity's Range semantics.
namespace UnityEngine
{
	public static class Random
	{
		// The setting GAME_RANDOM_SEED makes a run repeatable; without it each run differs, as on a device.
		static readonly System.Random rng = int.TryParse(System.Environment.GetEnvironmentVariable("GAME_RANDOM_SEED"), out int seed)
			? new System.Random(seed) : new System.Random();

		// A float in [0, 1], both ends included.
		static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

		// Floats: min and max both included.
		public static float Range(float min, float max) => min + (max - min) * value;

		// Ints: max excluded; with max < min the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + (int)(rng.NextDouble() * ((long)max - min));
			return min - (int)(rng.NextDouble() * ((long)min - max));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = rng.NextDouble() * 2.0 * System.Math.PI;
				double r = System.Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(r * System.Math.Cos(a)), (float)(r * System.Math.Sin(a)));
			}
		}
	}
}
