// Stands in for the engine's Mathf helpers and its seedable Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Wraps System.MathF and Math in the engine's names, with a Lerp whose t is clamped to 0 to 1,
    /// a Repeat clamped to the range 0 to length and a Round that rounds halves to even; Random
    /// keeps its Xorshift128 state in four static fields, so every caller shares one sequence.
    /// </summary>
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static float Abs(float f) => MathF.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Acos(float f) => MathF.Acos(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Repeat(float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0f, length);
        public static float Round(float f) => MathF.Round(f, MidpointRounding.ToEven);
    }

    // Xorshift128, seeded by InitState; unseeded it starts from seed 0 after each host reset, so runs repeat.
    public static class Random
    {
        static uint x, y, z, w;
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset() { InitState(0); StandIn.Host.OnReset += () => InitState(0); }

        public static void InitState(int seed)
        {
            x = (uint)seed;
            y = x * 1812433253u + 1;
            z = y * 1812433253u + 1;
            w = z * 1812433253u + 1;
        }
        static uint Next()
        {
            uint t = x ^ (x << 11);
            x = y; y = z; z = w;
            return w = w ^ (w >> 19) ^ t ^ (t >> 8);
        }
        // From 0 to 1, both ends included.
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
        // The top is included.
        public static float Range(float min, float max) => min + (max - min) * value;
        // The top is excluded; an empty range gives min.
        public static int Range(int min, int max) => max > min ? min + (int)(Next() % (uint)(max - min)) : min;
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
            => Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value));
    }
}
