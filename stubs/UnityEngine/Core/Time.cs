// Stands in for the Unity engine: UnityEngine.Time, driven by EngineHost.Step.
namespace UnityEngine
{
    /// <summary>
    /// Frame time. Each EngineHost.Step adds EngineHost.FrameTime to time and
    /// realtimeSinceStartup.
    /// </summary>
    public class Time
    {
        private static double _time;

        /// <summary>
        /// Game time in seconds at the start of the current frame.
        /// </summary>
        public static float time
        {
            get { return (float)_time; }
        }

        /// <summary>
        /// The length of the last frame in seconds.
        /// </summary>
        public static float deltaTime
        {
            get { return EngineHost.FrameTime; }
        }

        /// <summary>
        /// Seconds since the start; follows the frames as well.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)_time; }
        }

        internal static void Advance(float seconds)
        {
            _time = EngineHost.Frame * (double)seconds;
        }

        internal static void Reset()
        {
            _time = 0;
        }
    }
}
