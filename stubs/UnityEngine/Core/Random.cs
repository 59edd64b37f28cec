// Stands in for the Unity engine: UnityEngine.Random, a seeded xorshift128 generator.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Random numbers from a xorshift128 generator. Saving state and setting it back repeats the
    /// same draws.
    /// </summary>
    public sealed class Random
    {
        /// <summary>
        /// The generator's whole state.
        /// </summary>
        [Serializable]
        public struct State
        {
            internal uint _s0;
            internal uint _s1;
            internal uint _s2;
            internal uint _s3;
        }

        private static State _state = Seeded(Environment.TickCount);

        public static State state
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Seeds the generator; the same seed gives the same draws.
        /// </summary>
        public static void InitState(int seed)
        {
            _state = Seeded(seed);
        }

        /// <summary>
        /// A float in [0, 1], both ends included.
        /// </summary>
        public static float value
        {
            get { return (Next() & 0x7FFFFF) / 8388607f; }
        }

        /// <summary>
        /// An int in [minInclusive, maxExclusive); minInclusive when the range is empty.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            long span = (long)maxExclusive - minInclusive;
            return (int)(minInclusive + Next() % span);
        }

        private static State Seeded(int seed)
        {
            var s = new State { _s0 = (uint)seed };
            s._s1 = s._s0 * 1812433253u + 1u;
            s._s2 = s._s1 * 1812433253u + 1u;
            s._s3 = s._s2 * 1812433253u + 1u;
            return s;
        }

        private static uint Next()
        {
            uint t = _state._s0 ^ (_state._s0 << 11);
            _state._s0 = _state._s1;
            _state._s1 = _state._s2;
            _state._s2 = _state._s3;
            _state._s3 = _state._s3 ^ (_state._s3 >> 19) ^ t ^ (t >> 8);
            return _state._s3;
        }
    }
}
