// Stand-in for Unity (UnityEngine.Random): a seeded generator (StandIns.Settings.RandomSeed, or
// StandIns.Player.SeedRandom). Range(int, int) excludes max; Range(float, float) includes it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        internal static System.Random generator = new System.Random(StandIns.Settings.RandomSeed);

        public static int Range(int min, int max)
        {
            return min >= max ? min : generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max arises only by rounding; Unity's float Range
            // includes max.
            return min + (float)(generator.NextDouble() * (max - min));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.x * v.x + v.y * v.y + v.z * v.z <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }
}
