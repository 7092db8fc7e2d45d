// Stands in for UnityEngine.Time: scaled and unscaled time driven by the host's frames.
namespace UnityEngine
{
	public static class Time
	{
		internal static float scaledTime, scaledDelta, unscaledNow, unscaledDelta, fixedTimeNow;
		internal static bool inFixedStep;
		static float scale = 1f, fixedStep = 0.02f;

		public static float time { get { return inFixedStep ? fixedTimeNow : scaledTime; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
		public static float unscaledTime { get { return unscaledNow; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float realtimeSinceStartup { get { return unscaledNow; } }
		public static float fixedDeltaTime
		{
			get { return fixedStep; }
			set { fixedStep = value < 0.0001f ? 0.0001f : value; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			unscaledDelta = dt;
			unscaledNow += dt;
			scaledDelta = dt * scale;
			scaledTime += scaledDelta;
		}
	}
}
