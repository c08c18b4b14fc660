// Part of the plain Unity engine stand-in: Gradient, colour and alpha keys over 0..1 that blend (or step) between them.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        // Keys in ascending time order; public fields so that data files can define the gradient.
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            var rgb = Sample(colorKeys, time, k => (Vector4)k.color, k => k.time, new Vector4(1f, 1f, 1f, 1f));
            var alpha = Sample(alphaKeys, time, k => new Vector4(k.alpha, 0f, 0f, 0f), k => k.time, Vector4.one);
            return new Color(rgb.x, rgb.y, rgb.z, alpha.x);
        }

        Vector4 Sample<T>(T[] keys, float time, Func<T, Vector4> valueOf, Func<T, float> timeOf, Vector4 fallback)
        {
            if (keys == null || keys.Length == 0) return fallback;
            if (time <= timeOf(keys[0])) return valueOf(keys[0]);
            for (var i = 1; i < keys.Length; i++)
            {
                var t1 = timeOf(keys[i]);
                if (time > t1) continue;
                // Fixed mode takes the key at the right end of the span.
                if (mode == GradientMode.Fixed) return valueOf(keys[i]);
                var t0 = timeOf(keys[i - 1]);
                var f = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
                return Vector4.LerpUnclamped(valueOf(keys[i - 1]), valueOf(keys[i]), f);
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }
}
