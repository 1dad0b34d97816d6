/*
 * Builds the command line used to launch the material library. CreateCommandLineArguments appends
 * each option through AppendArgument. AppendArgument wraps the value in double quotes unless it
 * already starts or ends with one, so every value reaches the command line quoted. GetDigitString
 * packs the digit counts into a single list that is already quoted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quaneren.Core;

namespace Quaneren.Common.UI.MaterialLibrary
{
    public static class MaterialLibraryCommandLineHelper
    {
        public const string ThemeArgument = "-t";
        public const string LengthUnitsArgument = "-u";
        public const string LengthUnitsDigitsArgument = "-d";
        public const string ServerNameArgument = "-s";
        public const string VerboseArgument = "-v";
        public const string CultureArgument = "-c";
        public const string ToolTipDelayArgument = "-r";

        public const string LaunchServer = "/server";
        public const string ShowWindow = "/show";
        public const string CrashRestart = "-crashrestart";

        /// <summary>
        /// Example: ("-t", "Dark") appends -t "Dark" followed by a space. A null value throws at
        /// StartsWith, so callers must pass text.
        /// </summary>
        private static void AppendArgument(this StringBuilder sb, string argumentName, string argumentValue)
        {
            if (!argumentValue.StartsWith("\"", StringComparison.InvariantCulture))
            {
                argumentValue = argumentValue.Insert(0, "\"");
            }
            if (!argumentValue.EndsWith("\"", StringComparison.InvariantCulture))
            {
                argumentValue = argumentValue.Insert(argumentValue.Length, "\"");
            }
            sb.Append(argumentName);
            sb.Append(' ');
            sb.Append(argumentValue);
            sb.Append(' ');
        }

        /// <summary>
        /// Example: {Inches: 3, Meters: 2} gives "Inches:3,Meters:2", quotes included, using enum
        /// member names in the dictionary's enumeration order. The trailing comma is removed below.
        /// </summary>
        private static string GetDigitString(Dictionary<LengthUnits, ushort> lengthUnitsDigitCount)
        {
            var sb = new StringBuilder();
            sb.Append('"');
            foreach (var kvp in lengthUnitsDigitCount)
            {
                sb.Append(string.Format("{0}:{1},", kvp.Key, kvp.Value));
            }
            // An empty dictionary leaves only the opening quote here, so nothing is removed and the
            // result is an empty quoted value.
            if (lengthUnitsDigitCount.Count > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Example: ("Dark", "en-US", Inches, {Inches: 3}, null, 500) gives -t "Dark" -c "en-US" -u
        /// "Inches" -d "Inches:3" -s "." -r "500" followed by a space.
        /// </summary>
        public static string CreateCommandLineArguments(string themeName, string culture, LengthUnits lengthUnits,
            Dictionary<LengthUnits, ushort> lengthUnitsDigitCount, string serverName, int? toolTipInitialShowDelay = null)
        {
            var sb = new StringBuilder();
            AppendArgument(sb, ThemeArgument, themeName);
            AppendArgument(sb, CultureArgument, culture);
            AppendArgument(sb, LengthUnitsArgument, lengthUnits.ToString());
            AppendArgument(sb, LengthUnitsDigitsArgument, GetDigitString(lengthUnitsDigitCount));
            // A null or blank server name is sent as ".".
            AppendArgument(sb, ServerNameArgument, string.IsNullOrWhiteSpace(serverName) ? "." : serverName);
            // The tooltip delay flag is written only when a value is supplied.
            if (toolTipInitialShowDelay != null)
            {
                AppendArgument(sb, ToolTipDelayArgument, toolTipInitialShowDelay.Value.ToString());
            }

            return sb.ToString();
        }
    }
}
