using System;

namespace Swift
{
    public class RandomUtil
    {
        public static RandomUtil Instance = new RandomUtil();

        private readonly Random random;

        public RandomUtil(int seed = 0)
        {
            random = seed == 0 ? new Random() : new Random(seed);
        }

        /// <summary>
        /// A number from min up to, but not including, max.
        /// </summary>
        public int RandomRange(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
