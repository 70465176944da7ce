namespace SOLLETRO.Utils
{
    /// <summary>
    /// Draws from UnityEngine.Random, so Random.InitState repeats the same draws.
    /// </summary>
    public static class MathsUtils
    {
        /// <summary>
        /// Between min and max, both included.
        /// </summary>
        public static int RandomInteger(int min, int max)
        {
            return UnityEngine.Random.Range(min, max + 1);
        }

        /// <summary>
        /// Shuffles the array in place (Fisher-Yates).
        /// </summary>
        public static void ShuffleArray<T>(ref T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = RandomInteger(0, i);
                T swap = array[i];
                array[i] = array[j];
                array[j] = swap;
            }
        }
    }
}
