// Stand-in for the engine's clock. It starts at 0 and moves only when the host steps a frame
// (EngineLoop.Step), by 1 / Application.targetFrameRate; it is not wall time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double seconds;

        public static float realtimeSinceStartup
        {
            get { return (float)seconds; }
        }
    }

    /// <summary>
    /// What the engine does between frames, for the host (the start program or a test) to call.
    /// </summary>
    public static class EngineLoop
    {
        public static void Step()
        {
            Time.seconds += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
        }

        /// <summary>
        /// Steps frames until the clock has moved on by the given seconds.
        /// </summary>
        public static void Run(float seconds)
        {
            double end = Time.seconds + seconds;
            while (Time.seconds < end)
            {
                Step();
            }
        }
    }
}
