// Stand-in for the Unity engine, which is the host here and is not rebuilt: the value types and
// helpers the game's scripts call (Vector2, Vector3, Color, Gradient, Mathf, Random, Debug,
// SerializeField).
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }

    public class Gradient
    {
        GradientColorKey[] colorKeys;
        GradientAlphaKey[] alphaKeys;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }

        // Blends linearly between the two keys around time.
        public Color Evaluate(float time)
        {
            var (i, w) = Segment(colorKeys.Select(k => k.time).ToArray(), time);
            var (j, v) = Segment(alphaKeys.Select(k => k.time).ToArray(), time);
            Color c1 = colorKeys[i].color, c2 = colorKeys[i + 1].color;
            return new Color(c1.r + (c2.r - c1.r) * w, c1.g + (c2.g - c1.g) * w, c1.b + (c2.b - c1.b) * w,
                alphaKeys[j].alpha + (alphaKeys[j + 1].alpha - alphaKeys[j].alpha) * v);
        }

        static (int, float) Segment(float[] times, float time)
        {
            int i = 0;
            while (i < times.Length - 2 && time > times[i + 1]) i++;
            float span = times[i + 1] - times[i];
            return (i, span > 0 ? Math.Clamp((time - times[i]) / span, 0, 1) : 0);
        }
    }

    public static class Mathf
    {
        // Halves go to the even number, as in Unity.
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// Unity's float Range can return max itself. NextDouble stays below 1, so here max is
        /// never returned.
        /// </summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
