namespace NWaves.Utils
{
    public static class IntExtensions
    {
        /// <summary>
        /// Smallest power of two not below the value, as NWaves' MathUtils.NextPowerOfTwo: 1000
        /// gives 1024 and 1024 stays 1024.
        /// </summary>
        public static int NextPowerOfTwo(this int value)
        {
            return MathUtils.NextPowerOfTwo(value);
        }
    }
}
