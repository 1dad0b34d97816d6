/*
 * Extension helpers that clamp a value into a range for several numeric types and give a sign that
 * is never zero.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core
{
    public static class ValueExtensions
    {
        public static float MinMax(this float value, float minimum, float maximum)
        {
            // Max applies the lower bound before Min applies the upper, so 5.MinMax(0, 3) gives 3;
            // if minimum exceeds maximum the result is maximum, so MinMax(4, 2) gives 2.
            return Math.Min(Math.Max(value, minimum), maximum);
        }

        public static double MinMax(this double value, double minimum, double maximum)
        {
            return Math.Min(Math.Max(value, minimum), maximum);
        }

        public static int MinMax(this int value, int minimum, int maximum)
        {
            return Math.Min(Math.Max(value, minimum), maximum);
        }

        public static uint MinMax(this uint value, uint minimum, uint maximum)
        {
            return Math.Min(Math.Max(value, minimum), maximum);
        }

        public static ushort MinMax(this ushort value, ushort minimum, ushort maximum)
        {
            return Math.Min(Math.Max(value, minimum), maximum);
        }

        public static byte MinMax(this byte value, byte minimum, byte maximum)
        {
            return Math.Min(Math.Max(value, minimum), maximum);
        }

        /// <summary>Returns the sign of the number or 1 for zero</summary>
        public static double Sign(this double value)
        {
            // Both 0 and −0 give 1; Math.Sign throws ArithmeticException for NaN.
            return Math.Sign(value) == 0 ? 1 : Math.Sign(value);
        }
    }
}
