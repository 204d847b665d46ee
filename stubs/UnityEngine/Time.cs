// Stand-in for the Unity engine (UnityEngine): Time. Game time advances a fixed step each frame (StandIn/Engine.cs),
// scaled by timeScale; realtimeSinceStartup advances the unscaled step, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        internal static float s_LevelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * s_TimeScale;
            unscaledDeltaTime = step;
            time += deltaTime;
            realtimeSinceStartup += step;
        }
    }
}
