using System;
using Godot;

namespace Utils
{
    static public class Randomizer
    {
        static RandomNumberGenerator mainRandomGenerator;
        static bool initialized = false;

        /// <summary>
        /// Seeds from a random source, so each run differs.
        /// </summary>
        public static void Initilize()
        {
            mainRandomGenerator = new RandomNumberGenerator();
            mainRandomGenerator.Randomize();
            initialized = true;
        }

        /// <summary>
        /// Get a random integer value between 2 numbers
        /// </summary>
        /// <param name="inclusiveMax">inclusive maximum value</param>
        /// <param name="inclusiveMin">inclusive minimum value</param>
        public static int Range(int inclusiveMax, int inclusiveMin = 0)
        {
            if (!initialized)
            {
                Initilize();
            }
            return mainRandomGenerator.RandiRange(inclusiveMin, inclusiveMax);
        }

        /// <summary>
        /// Get a random value between 2 numbers
        /// </summary>
        /// <param name="inclusiveMax">inclusive maximum value</param>
        /// <param name="inclusiveMin">inclusive minimum value</param>
        public static float Range(float inclusiveMax, float inclusiveMin = 0)
        {
            if (!initialized)
            {
                Initilize();
            }
            return mainRandomGenerator.RandfRange(inclusiveMin, inclusiveMax);
        }
    }
}
