// Stands in for the Unity engine: UnityEngine.Input, fed by EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Key codes of the keys the game reads.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>
    /// One acceleration sample.
    /// </summary>
    public struct AccelerationEvent
    {
        internal AccelerationEvent(Vector3 acceleration, float deltaTime)
        {
            this.acceleration = acceleration;
            this.deltaTime = deltaTime;
        }

        public Vector3 acceleration { get; }

        public float deltaTime { get; }
    }

    /// <summary>
    /// Keys pressed and the device's acceleration, set by EngineHost.PressKey and
    /// EngineHost.SetAcceleration.
    /// </summary>
    public class Input
    {
        private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static Vector3 _acceleration;

        /// <summary>
        /// True during the frame after the key was pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        /// <summary>
        /// The device's acceleration in g.
        /// </summary>
        public static Vector3 acceleration
        {
            get { return _acceleration; }
        }

        /// <summary>
        /// The samples of the last frame: one, of the current acceleration.
        /// </summary>
        public static AccelerationEvent[] accelerationEvents
        {
            get { return new[] { new AccelerationEvent(_acceleration, EngineHost.FrameTime) }; }
        }

        internal static void Press(KeyCode key)
        {
            _pressed.Add(key);
        }

        internal static void SetAcceleration(Vector3 acceleration)
        {
            _acceleration = acceleration;
        }

        internal static void BeginFrame()
        {
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void EndFrame()
        {
            _down.Clear();
        }

        internal static void Reset()
        {
            _pressed.Clear();
            _down.Clear();
            _acceleration = default(Vector3);
        }
    }
}
