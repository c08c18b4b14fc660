// Part of the plain Unity engine stand-in: AnimationCurve and Keyframe, a curve of cubic Hermite segments between keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        // Keys in ascending time order; a public field so that data files can define the curve.
        public Keyframe[] keys;

        public AnimationCurve()
        {
            keys = new Keyframe[0];
        }

        public int length => keys == null ? 0 : keys.Length;

        // Before the first key and after the last the end values hold (Unity's default clamp).
        public float Evaluate(float time)
        {
            var n = length;
            if (n == 0) return 0f;
            if (n == 1 || time <= keys[0].time) return keys[0].value;
            if (time >= keys[n - 1].time) return keys[n - 1].value;
            var i = 0;
            while (i < n - 2 && time >= keys[i + 1].time) i++;
            var k0 = keys[i];
            var k1 = keys[i + 1];
            var dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // An infinite tangent makes the segment a step that holds the left key's value.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            var s = (time - k0.time) / dt;
            var s2 = s * s;
            var s3 = s2 * s;
            var h00 = 2f * s3 - 3f * s2 + 1f;
            var h10 = s3 - 2f * s2 + s;
            var h01 = -2f * s3 + 3f * s2;
            var h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
