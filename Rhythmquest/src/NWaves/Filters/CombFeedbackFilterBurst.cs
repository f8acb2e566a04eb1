using Unity.Collections;

namespace NWaves.Filters
{
    /// <summary>
    /// NWaves' feedback comb filter (b0 = 1) over native arrays, so it can run inside a job
    /// without managed allocation.
    /// </summary>
    public static class CombFeedbackFilterBurst
    {
        /// <summary>
        /// y[n] = x[n] - coeff * y[n - delay], with y taken as zero before the start. A negative
        /// coeff feeds the output back in phase, so pulses spaced by delay samples build up.
        /// </summary>
        public static void Filter(NativeArray<float> input, NativeArray<float> output, int delay, float coeff)
        {
            for (int n = 0; n < input.Length; n++)
            {
                var y = input[n];
                if (n >= delay)
                {
                    y -= coeff * output[n - delay];
                }
                output[n] = y;
            }
        }
    }
}
