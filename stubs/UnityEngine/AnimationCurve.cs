// Stands in for Unity's AnimationCurve and Keyframe.
using System;

namespace UnityEngine
{
    /// <summary>
    /// One key of an AnimationCurve: a value at a time, with the slopes on either side.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0;
            outTangent = 0;
        }
    }

    /// <summary>
    /// A curve through keys, evaluated with cubic Hermite segments as Unity does; outside the keys
    /// it holds the first or last value. Asset data: {"keys":[{"time":0,"value":0}, ...]}.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0;
            }

            if (time <= keys[0].time)
            {
                return keys[0].value;
            }

            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe k0 = keys[i - 1];
                Keyframe k1 = keys[i];
                if (time <= k1.time)
                {
                    float dt = k1.time - k0.time;
                    if (dt <= 0)
                    {
                        return k1.value;
                    }

                    float t = (time - k0.time) / dt;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * dt * k0.outTangent
                        + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
                }
            }

            return keys[keys.Length - 1].value;
        }
    }
}
