/*
 * Converts CadShot Vision launch settings to and from command-line text.
 * CreateCommandLineArguments emits five flag and value pairs, using the private string constants
 * for units and update frequency. The FromString and ToString pairs map those same constants back
 * and forth, so text produced here parses back to the original enum values. Matching is exact and
 * case-sensitive, and any value outside the listed cases throws ArgumentOutOfRangeException in
 * either direction.
 */
using System;
using System.Text;
using Quaneren.Common.UI.Updates;
using Quaneren.Core;

namespace Quaneren.Common.UI.CadShotVision
{
    public static class CadShotVisionCommandLineHelper
    {
        /// <summary>
        /// Unit names written to and read from the command line; length and area units share this
        /// set.
        /// </summary>
        private const string InchesString = "Inches";
        private const string FeetString = "Feet";
        private const string YardsString = "Yards";
        private const string MillimetersString = "Millimeters";
        private const string CentimetersString = "Centimeters";
        private const string MetersString = "Meters";

        /// <summary>
        /// Frequency names; Biweekly corresponds to UpdateQueryFrequency.Every2Weeks.
        /// </summary>
        private const string DailyString = "Daily";
        private const string WeeklyString = "Weekly";
        private const string BiweeklyString = "Biweekly";

        /// <summary>
        /// Flag names that prefix each value on the command line.
        /// </summary>
        public const string LengthUnitsArgument = "-l";
        public const string AreaUnitsArgument = "-a";
        public const string ThemeArgument = "-t";
        public const string UpdatesArgument = "-u";
        public const string TooltipDelayArgument = "-d";
        public const string PatternSmithPathArgument = "-p";

        /// <summary>
        /// Example: (Inches, Meters, "Dark", Weekly, 400) yields "-l Inches -a Meters -t Dark -u
        /// Weekly -d 400 ", trailing space included. Values are appended unquoted.
        /// </summary>
        public static string CreateCommandLineArguments(
            LengthUnits lengthUnits, LengthUnits areaUnits, string themeName,
            UpdateQueryFrequency frequency, int tooltipDelay)
        {
            var sb = new StringBuilder();
            AppendArgument(sb, LengthUnitsArgument, LengthUnitsToString(lengthUnits));
            // Area units are written with the same LengthUnits names as length units.
            AppendArgument(sb, AreaUnitsArgument, LengthUnitsToString(areaUnits));
            AppendArgument(sb, ThemeArgument, themeName);
            AppendArgument(sb, UpdatesArgument, UpdateQueryFrequencyToString(frequency));
            AppendArgument(sb, TooltipDelayArgument, tooltipDelay.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Appends "name value " with a space after each part, so the finished string always ends
        /// in a space.
        /// </summary>
        private static void AppendArgument(this StringBuilder sb, string argumentName, string argumentValue)
        {
            sb.Append(argumentName);
            sb.Append(' ');
            sb.Append(argumentValue);
            sb.Append(' ');
        }

        /// <summary>
        /// Inverse of UpdateQueryFrequencyToString; a differently cased text such as "daily" does
        /// not match and throws.
        /// </summary>
        public static UpdateQueryFrequency UpdateQueryFrequencyFromString(string s)
        {
            switch (s)
            {
                case DailyString:
                    return UpdateQueryFrequency.Daily;
                case WeeklyString:
                    return UpdateQueryFrequency.Weekly;
                case BiweeklyString:
                    return UpdateQueryFrequency.Every2Weeks;
                default:
                    throw new ArgumentOutOfRangeException(nameof(s), s, null);
            }
        }

        /// <summary>
        /// Any frequency other than the three handled here throws.
        /// </summary>
        public static string UpdateQueryFrequencyToString(UpdateQueryFrequency frequency)
        {
            switch (frequency)
            {
                case UpdateQueryFrequency.Daily:
                    return DailyString;
                case UpdateQueryFrequency.Weekly:
                    return WeeklyString;
                case UpdateQueryFrequency.Every2Weeks:
                    return BiweeklyString;
                default:
                    throw new ArgumentOutOfRangeException(nameof(frequency), frequency, null);
            }
        }

        /// <summary>
        /// Inverse of LengthUnitsToString; only the six exact names are accepted.
        /// </summary>
        public static LengthUnits LengthUnitsFromString(string s)
        {
            switch (s)
            {
                case InchesString:
                    return LengthUnits.Inches;
                case FeetString:
                    return LengthUnits.Feet;
                case YardsString:
                    return LengthUnits.Yards;
                case MillimetersString:
                    return LengthUnits.Millimeters;
                case CentimetersString:
                    return LengthUnits.Centimeters;
                case MetersString:
                    return LengthUnits.Meters;
                default:
                    throw new ArgumentOutOfRangeException(nameof(s), s, null);
            }
        }

        /// <summary>
        /// Any value outside the six members handled here, such as a cast integer, throws rather
        /// than producing text.
        /// </summary>
        public static string LengthUnitsToString(LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                    return InchesString;
                case LengthUnits.Feet:
                    return FeetString;
                case LengthUnits.Yards:
                    return YardsString;
                case LengthUnits.Millimeters:
                    return MillimetersString;
                case LengthUnits.Centimeters:
                    return CentimetersString;
                case LengthUnits.Meters:
                    return MetersString;
                default:
                    throw new ArgumentOutOfRangeException(nameof(units), units, null);
            }
        }
    }
}
