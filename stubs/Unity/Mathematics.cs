// Stand-in for Unity.Mathematics: the scalar float functions of math that the jobs call.
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public static float abs(float x) => Math.Abs(x);

        /// <summary>Halves go to the even neighbour, as System.Math.Round does.</summary>
        public static float round(float x) => MathF.Round(x);

        public static float max(float x, float y) => x > y ? x : y;

        /// <summary>Returns trueValue when test is set, falseValue otherwise.</summary>
        public static float select(float falseValue, float trueValue, bool test) => test ? trueValue : falseValue;
    }
}
