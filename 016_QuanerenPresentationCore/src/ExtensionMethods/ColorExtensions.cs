/*
 * Formats WPF colors as hex text, and tests whether a WPF color matches another WPF or
 * System.Drawing color channel by channel within a tolerance.
 */
using System;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class ColorExtensions
    {
        private const uint ColorTolerance = 7;

        public static string GetHexCode(this Color color)
        {
            // Eight hex digits in A, R, G, B order with no leading '#'. For example, opaque red
            // gives FFFF0000.
            return $"{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        /// <summary>
        /// All four channels must pass, and the first channel that fails ends the check.
        /// </summary>
        public static bool CloseEnough(this Color colorA, Color colorB, uint tolerance = ColorTolerance)
        {
            return WithinTolerance(colorA.A, colorB.A, tolerance)
                && WithinTolerance(colorA.R, colorB.R, tolerance)
                && WithinTolerance(colorA.G, colorB.G, tolerance)
                && WithinTolerance(colorA.B, colorB.B, tolerance);
        }

        public static bool CloseEnough(this Color colorA, System.Drawing.Color colorB, uint tolerance = ColorTolerance)
        {
            return WithinTolerance(colorA.A, colorB.A, tolerance)
                && WithinTolerance(colorA.R, colorB.R, tolerance)
                && WithinTolerance(colorA.G, colorB.G, tolerance)
                && WithinTolerance(colorA.B, colorB.B, tolerance);
        }

        /// <summary>
        /// The difference must be strictly less than the tolerance. With the default of 7, 200
        /// against 206 passes and 200 against 207 fails, and a tolerance of 0 fails even for equal
        /// values.
        /// </summary>
        private static bool WithinTolerance(int a, int b, uint tolerance)
        {
            return Math.Abs(a - b) < tolerance;
        }
    }
}
