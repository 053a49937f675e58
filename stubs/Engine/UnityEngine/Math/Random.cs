// Stand-in for the Unity engine: Random, a xorshift128 generator, the same sequence for the same seed.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        static State s_State = Seeded(Environment.TickCount);

        /// <summary>
        /// Unlike Unity, which seeds through the public Random.InitState(int), this stub runs
        /// Seeded only once, from Environment.TickCount, so the only way to get a repeatable
        /// sequence is to set state.
        /// </summary>
        static State Seeded(int seed)
        {
            // Fill the four words from the seed with a linear congruential step, as a xorshift needs a non-zero state.
            State st = new State();
            uint x = (uint)seed;
            st.s0 = x;
            st.s1 = x = 1812433253u * x + 1u;
            st.s2 = x = 1812433253u * x + 1u;
            st.s3 = 1812433253u * x + 1u;
            if ((st.s0 | st.s1 | st.s2 | st.s3) == 0) st.s3 = 1u;
            return st;
        }

        static uint NextUInt()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        public static State state { get { return s_State; } set { s_State = value; } }

        // 0..1, both ends included.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive * (1f - t) + maxInclusive * t;
        }

        // The maximum is excluded; equal bounds give the minimum.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(NextUInt() % (uint)((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(NextUInt() % (uint)((long)minInclusive - maxExclusive)));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
            }
        }
        // Uniformly distributed rotation.
        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }
        public static Quaternion rotation { get { return rotationUniform; } }

        public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        }
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
