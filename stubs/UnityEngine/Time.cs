// Stand-in for UnityEngine.Time: simulated time, a frame of EngineHost.FrameTime seconds,
// fixed steps of 0.02 s of scaled time (none while timeScale is 0).
namespace UnityEngine
{
	public static class Time
	{
		static float fixedTime;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;

		internal static void BeginFrame(float frameTime)
		{
			frameCount++;
			unscaledDeltaTime = frameTime;
			unscaledTime += frameTime;
			realtimeSinceStartup += frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}

		// Moves on one fixed step if one is due; deltaTime is the fixed step meanwhile
		internal static bool NextFixedStep()
		{
			if (timeScale <= 0 || fixedTime + fixedDeltaTime > time + 1e-6f)
			{
				return false;
			}
			fixedTime += fixedDeltaTime;
			deltaTime = fixedDeltaTime;
			return true;
		}
	}
}
