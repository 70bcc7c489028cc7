// Plain stand-in for the Unity engine, not the engine: colours, colour gradients and the random
// colour helper that the visualisers use.
using System;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color cyan => new Color(0f, 1f, 1f);
        public static Color blue => new Color(0f, 0f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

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

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = Array.Empty<GradientColorKey>();

        /// <summary>
        /// Blends the two keys around time; before the first key or past the last it takes that
        /// key's colour. Keys are taken in time order.
        /// </summary>
        public Color Evaluate(float time)
        {
            if (colorKeys.Length == 0) return new Color(1f, 1f, 1f);
            if (time <= colorKeys[0].time) return colorKeys[0].color;

            for (int i = 1; i < colorKeys.Length; i++)
            {
                if (time <= colorKeys[i].time)
                {
                    var from = colorKeys[i - 1];
                    var to = colorKeys[i];
                    // Alpha here is blended from the colour keys' own alpha; Unity ignores that
                    // and takes a gradient's alpha from its separate alpha keys.
                    return Color.Lerp(from.color, to.color, Mathf.InverseLerp(from.time, to.time, time));
                }
            }

            return colorKeys[colorKeys.Length - 1].color;
        }
    }

    public static class Random
    {
        /// <summary>
        /// Unseeded, so colours change from run to run; unlike Unity's Random there is no InitState
        /// to fix the sequence.
        /// </summary>
        static readonly System.Random generator = new System.Random();

        /// <summary>
        /// An opaque colour whose hue, saturation and value are each drawn between their bounds.
        /// </summary>
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax,
            float valueMin, float valueMax)
        {
            float Draw(float min, float max) => min + (max - min) * (float)generator.NextDouble();
            float h = Draw(hueMin, hueMax) * 6f;
            float s = Draw(saturationMin, saturationMax);
            float v = Draw(valueMin, valueMax);

            int sector = (int)MathF.Floor(h) % 6;
            float f = h - MathF.Floor(h);
            float p = v * (1f - s);
            float q = v * (1f - s * f);
            float t = v * (1f - s * (1f - f));
            return sector switch
            {
                0 => new Color(v, t, p),
                1 => new Color(q, v, p),
                2 => new Color(p, v, t),
                3 => new Color(p, q, v),
                4 => new Color(t, p, v),
                _ => new Color(v, p, q),
            };
        }
    }
}
