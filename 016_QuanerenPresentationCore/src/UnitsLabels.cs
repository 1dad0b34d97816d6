/*
 * Turns LengthUnits and AngleUnits values into short resource labels and full-name tool tips, and
 * turns a label back into its units. Each forward method is a switch that returns one resource
 * string per enum member and throws ArgumentOutOfRangeException for any other value. A length unit
 * also picks the labels for its square, per second, per second squared and dots per unit forms.
 * The two reverse lookups have no table of their own: they call the matching forward label method
 * on each enum value in turn, so they stay in step with it. A new LengthUnits member needs a case
 * in all ten length switches, or callers of the ones it lacks will throw.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// The short labels shown next to values and the tool tips that name the units in full, taken
    /// from the resources. Length units are also used for speeds, accelerations, areas and
    /// resolutions.
    /// </summary>
    public static class UnitsLabels
    {
        /// <summary>
        /// Filled once when the class is first used. Enum.GetValues lists members in ascending
        /// value order, and the reverse lookup returns the first match, so if two members ever
        /// shared a label the one with the lower value would win.
        /// </summary>
        private static readonly LengthUnits[] AllLengthUnits = (LengthUnits[])Enum.GetValues(typeof(LengthUnits));
        /// <summary>
        /// The same cached list for angles, used only by AngleUnitsFromUnitsLabel.
        /// </summary>
        private static readonly AngleUnits[] AllAngleUnits = (AngleUnits[])Enum.GetValues(typeof(AngleUnits));

        public static string UnitsLabelFromUnits(LengthUnits units)
        {
            // The returned text is what LengthUnitsFromUnitsLabel compares against, so changing a
            // label resource also changes which text parses back.
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.InchesLabel;
                case LengthUnits.Feet:
                    return Resources.FeetLabel;
                case LengthUnits.Yards:
                    return Resources.YardsLabel;
                case LengthUnits.Millimeters:
                    return Resources.MillimetersLabel;
                case LengthUnits.Centimeters:
                    return Resources.CentimetersLabel;
                case LengthUnits.Meters:
                    return Resources.MetersLabel;
                default:
                    // Reached by casts of undefined integers, for example (LengthUnits)99, and by
                    // any member that gets no case here.
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Angles use the Symbol resources, not Label resources, as their short text;
        /// AngleUnitsFromUnitsLabel therefore expects that symbol.
        /// </summary>
        public static string UnitsLabelFromUnits(AngleUnits units)
        {
            switch (units)
            {
                case AngleUnits.Radians:
                    return Resources.RadiansSymbol;
                case AngleUnits.Degrees:
                    return Resources.DegreesSymbol;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Tool tips give the full unit names and have no reverse lookup, so their text can change
        /// without breaking any parsing.
        /// </summary>
        public static string LengthUnitsTooltipFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.Inches;
                case LengthUnits.Feet:
                    return Resources.Feet;
                case LengthUnits.Yards:
                    return Resources.Yards;
                case LengthUnits.Millimeters:
                    return Resources.Millimeters;
                case LengthUnits.Centimeters:
                    return Resources.Centimeters;
                case LengthUnits.Meters:
                    return Resources.Meters;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// The tool tip counterpart of the angle symbols: Radians gives Resources.Radians, Degrees
        /// gives Resources.Degrees.
        /// </summary>
        public static string AngleUnitsTooltipFromUnits(AngleUnits units)
        {
            switch (units)
            {
                case AngleUnits.Radians:
                    return Resources.Radians;
                case AngleUnits.Degrees:
                    return Resources.Degrees;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// The units whose label is the given text; a text that is no label throws.
        /// </summary>
        public static LengthUnits LengthUnitsFromUnitsLabel(string label)
        {
            // Checks units one at a time and stops at the first match, so later members are never
            // touched.
            foreach (var units in AllLengthUnits)
            {
                // Uses ordinal, case-sensitive string equality: a text that differs only in case
                // or has extra spaces matches no units and ends at the throw below. If a member
                // before the match has no case in UnitsLabelFromUnits, that call throws
                // ArgumentOutOfRangeException before the match is reached.
                if (UnitsLabelFromUnits(units) == label)
                {
                    return units;
                }
            }

            // This is an ArgumentException, while the forward methods throw
            // ArgumentOutOfRangeException; since the latter derives from the former, a caller
            // catching ArgumentException handles both.
            throw new ArgumentException("No length units are labelled " + label + ".", nameof(label));
        }

        /// <summary>
        /// Same scan as the length version, but it compares against the angle symbols, so for
        /// example the degrees symbol gives AngleUnits.Degrees.
        /// </summary>
        public static AngleUnits AngleUnitsFromUnitsLabel(string label)
        {
            foreach (var units in AllAngleUnits)
            {
                if (UnitsLabelFromUnits(units) == label)
                {
                    return units;
                }
            }

            // Thrown only after every angle unit has been compared without a match.
            throw new ArgumentException("No angle units are labelled " + label + ".", nameof(label));
        }

        /// <summary>
        /// The argument is the side's length unit, not an area unit: Meters gives
        /// SquareMetersLabel, Inches gives SquareInchesLabel.
        /// </summary>
        public static string AreaUnitsLabelFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.SquareInchesLabel;
                case LengthUnits.Feet:
                    return Resources.SquareFeetLabel;
                case LengthUnits.Yards:
                    return Resources.SquareYardsLabel;
                case LengthUnits.Millimeters:
                    return Resources.SquareMillimetersLabel;
                case LengthUnits.Centimeters:
                    return Resources.SquareCentimetersLabel;
                case LengthUnits.Meters:
                    return Resources.SquareMetersLabel;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Area tool tips follow the same pairing as the labels above, one resource for each length
        /// unit.
        /// </summary>
        public static string AreaUnitsTooltipFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.SquareInchesToolTip;
                case LengthUnits.Feet:
                    return Resources.SquareFeetToolTip;
                case LengthUnits.Yards:
                    return Resources.SquareYardsToolTip;
                case LengthUnits.Millimeters:
                    return Resources.SquareMillimetersToolTip;
                case LengthUnits.Centimeters:
                    return Resources.SquareCentimetersToolTip;
                case LengthUnits.Meters:
                    return Resources.SquareMetersToolTip;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Speed labels come from the length unit; for example Millimeters gives
        /// MillimetersPerSecondLabel. There is no reverse lookup for these.
        /// </summary>
        public static string UnitsPerSecondLabelFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.InchesPerSecondLabel;
                case LengthUnits.Feet:
                    return Resources.FeetPerSecondLabel;
                case LengthUnits.Yards:
                    return Resources.YardsPerSecondLabel;
                case LengthUnits.Millimeters:
                    return Resources.MillimetersPerSecondLabel;
                case LengthUnits.Centimeters:
                    return Resources.CentimetersPerSecondLabel;
                case LengthUnits.Meters:
                    return Resources.MetersPerSecondLabel;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Speed tool tips follow the same pairing as the speed labels, Feet giving
        /// FeetPerSecondToolTip.
        /// </summary>
        public static string UnitsPerSecondTooltipFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.InchesPerSecondToolTip;
                case LengthUnits.Feet:
                    return Resources.FeetPerSecondToolTip;
                case LengthUnits.Yards:
                    return Resources.YardsPerSecondToolTip;
                case LengthUnits.Millimeters:
                    return Resources.MillimetersPerSecondToolTip;
                case LengthUnits.Centimeters:
                    return Resources.CentimetersPerSecondToolTip;
                case LengthUnits.Meters:
                    return Resources.MetersPerSecondToolTip;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Acceleration labels use the same length-unit pairing as the speed labels, only with the
        /// squared resources.
        /// </summary>
        public static string UnitsPerSecondSquaredLabelFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.InchesPerSecondSquaredLabel;
                case LengthUnits.Feet:
                    return Resources.FeetPerSecondSquaredLabel;
                case LengthUnits.Yards:
                    return Resources.YardsPerSecondSquaredLabel;
                case LengthUnits.Millimeters:
                    return Resources.MillimetersPerSecondSquaredLabel;
                case LengthUnits.Centimeters:
                    return Resources.CentimetersPerSecondSquaredLabel;
                case LengthUnits.Meters:
                    return Resources.MetersPerSecondSquaredLabel;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Acceleration tool tips follow the same pairing, for example Yards giving
        /// YardsPerSecondSquaredToolTip.
        /// </summary>
        public static string UnitsPerSecondSquaredTooltipFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.InchesPerSecondSquaredToolTip;
                case LengthUnits.Feet:
                    return Resources.FeetPerSecondSquaredToolTip;
                case LengthUnits.Yards:
                    return Resources.YardsPerSecondSquaredToolTip;
                case LengthUnits.Millimeters:
                    return Resources.MillimetersPerSecondSquaredToolTip;
                case LengthUnits.Centimeters:
                    return Resources.CentimetersPerSecondSquaredToolTip;
                case LengthUnits.Meters:
                    return Resources.MetersPerSecondSquaredToolTip;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// Resolution is dots per one length unit, so the resource names are singular: Inches gives
        /// DotsPerInchLabel and Centimeters gives DotsPerCentimeterLabel.
        /// </summary>
        public static string DotsPerLengthUnitLabelFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.DotsPerInchLabel;
                case LengthUnits.Feet:
                    return Resources.DotsPerFootLabel;
                case LengthUnits.Yards:
                    return Resources.DotsPerYardLabel;
                case LengthUnits.Millimeters:
                    return Resources.DotsPerMillimeterLabel;
                case LengthUnits.Centimeters:
                    return Resources.DotsPerCentimeterLabel;
                case LengthUnits.Meters:
                    return Resources.DotsPerMeterLabel;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }

        /// <summary>
        /// The matching resolution tool tips; like every switch here, an undefined value falls to
        /// the default and throws.
        /// </summary>
        public static string DotsPerLengthUnitTooltipFromUnits(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return Resources.DotsPerInchToolTip;
                case LengthUnits.Feet:
                    return Resources.DotsPerFootToolTip;
                case LengthUnits.Yards:
                    return Resources.DotsPerYardToolTip;
                case LengthUnits.Millimeters:
                    return Resources.DotsPerMillimeterToolTip;
                case LengthUnits.Centimeters:
                    return Resources.DotsPerCentimeterToolTip;
                case LengthUnits.Meters:
                    return Resources.DotsPerMeterToolTip;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }
    }
}
