using System;

namespace AvoidAndAStar
{
    /// <summary>
    /// Random numbers from one shared generator.
    /// </summary>
    static class RandomNumber
    {
        static Random random = new Random();

        /// <summary>
        /// A whole number from min up to max, max left out: Next(1, 4) gives 1, 2 or 3.
        /// </summary>
        public static int Next(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Next(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static double Next(double min, double max)
        {
            return min + random.NextDouble() * (max - min);
        }
    }
}
