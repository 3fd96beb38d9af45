// Stand-in for UnityEngine.Time: real-time clock, scaled game time, fixed steps of 0.02 s.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal = -1, fixedAccumulator;
        static float frameTime, frameDelta, fixedClock;
        static bool inFixed;

        public static float time { get { return inFixed ? fixedClock : frameTime; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        /// <summary>
        /// Unlike Unity, there is no smoothing: this is just the last frame's scaled delta.
        /// </summary>
        public static float smoothDeltaTime { get { return frameDelta; } }
        public static float fixedTime { get { return fixedClock; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Fixed at a third of a second here, Unity's default; Unity lets it be set.
        /// </summary>
        const float maximumDeltaTime = 1f / 3f;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            double real = lastReal < 0 ? 1.0 / 60 : now - lastReal;
            lastReal = now;
            if (real > maximumDeltaTime) real = maximumDeltaTime;
            unscaledDeltaTime = (float)real;
            unscaledTime += unscaledDeltaTime;
            frameDelta = (float)(real * timeScale);
            frameTime += frameDelta;
            frameCount++;
            fixedAccumulator += frameDelta;
        }

        /// Number of FixedUpdate steps due this frame (at most 5; the rest is dropped).
        internal static int FixedSteps()
        {
            int n = (int)(fixedAccumulator / fixedDeltaTime + 1e-6);
            fixedAccumulator -= n * fixedDeltaTime;
            if (n > 5) n = 5;
            return n;
        }
        internal static void BeginFixed() { fixedClock += fixedDeltaTime; inFixed = true; }
        internal static void EndFixed() { inFixed = false; }
    }
}
