/*
 * Parses a pattern header line: a length-prefixed pattern name followed by seven fields, or eight
 * when the position is split by a space. ParsePatternHeader returns null when the name cannot be
 * extracted or the field count is wrong, and NtvImport then treats the line as something other
 * than a header.
 */
using System.Globalization;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

using static Quaneren.Conversion.Ntv.NtvToEntityConversionFunctions;

namespace Quaneren.Conversion.Ntv {
    public class PatternHeader {
        private PatternHeader(string patternName, Point2d position, double rotation, PerimeterType type,
            bool useAngle, bool isFlipped) {
            PatternName = patternName;
            Position = position;
            Rotation = rotation;
            PerimeterType = type;
            UseAngle = useAngle;
            IsFlipped = isFlipped;
        }

        public string PatternName { get; }
        public Point2d Position { get; }
        public double Rotation { get; }

        /// <summary>
        ///     Is the pattern a perimeter or sub pattern
        /// </summary>
        public PerimeterType PerimeterType { get; }

        /// <summary>
        ///     Is rotation to be used with the pattern
        /// </summary>
        /// <value> True if to be used , false if not </value>
        public bool UseAngle { get; }

        public bool IsFlipped { get; }

        public static PatternHeader ParsePatternHeader(string header) {
            bool b = ExtractString(header, out string patternName, out string entityHeader);
            if (!b) {
                return null;
            }

            string[] headerOptions = entityHeader.Split(' ');
            int extra = 0;
            // With eight fields the position was written with a space, such as "(1," and "2)". The
            // two are joined back and later indices shift by one.
            if (headerOptions.Length == 8) {
                headerOptions[0] = headerOptions[0] + headerOptions[1];
                extra = 1;
            } else if (headerOptions.Length != 7) {
                return null;
            }

            Point2d position = GetPoint(headerOptions[0]);
            // Rotation is read in degrees, falls back to 0 when unparsable, and is stored in
            // radians.
            if (!double.TryParse(headerOptions[1 + extra], NumberStyles.Float, CultureInfo.InvariantCulture,
                    out double rotationAmount)) {
                rotationAmount = 0.0;
            }

            // "0" selects a box perimeter and any other value a derived one; the angle and flip
            // flags are set only by "1".
            PerimeterType type = headerOptions[2 + extra] == "0" ? PerimeterType.Box : PerimeterType.Derived;
            bool useAngle = headerOptions[3 + extra] == "1";
            bool isFlipped = headerOptions[4 + extra] == "1";

            return new PatternHeader(patternName, position, rotationAmount.ToRadians(), type, useAngle, isFlipped);
        }
    }
}
