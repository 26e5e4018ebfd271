// Stand-in for UnityEngine.Time: the player loop's clock, frames of 1/60 s scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta;
		internal static bool inFixedStep;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 1f / 60f;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get { return Engine.frameTime; } }
		/// <summary>
		/// Unlike Unity, where this reads the real clock and keeps moving within a frame, here it
		/// is the running sum of Engine.frameTime and changes only in BeginFrame.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float time { get { return inFixedStep ? fixedTime : frameTimeValue; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		static float frameTimeValue;

		internal static void Reset()
		{
			timeScale = 1;
			fixedDeltaTime = 1f / 60f;
			fixedTime = frameTimeValue = unscaledTime = frameDelta = 0;
			frameCount = 0;
		}

		internal static void BeginFrame()
		{
			frameCount++;
			unscaledTime += Engine.frameTime;
			frameDelta = Engine.frameTime * timeScale;
			frameTimeValue += frameDelta;
		}
	}
}
