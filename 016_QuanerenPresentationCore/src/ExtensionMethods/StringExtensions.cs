/*
 * Parses strings into numbers, enums and booleans, splits camel-case text into words, and reads
 * prefix-named command-line arguments. The Is methods test with TryParse. On bad input the As
 * methods either throw, return NaN, or return a default given by the caller, depending on the
 * overload.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class StringExtensions
    {
        #region Public

        public static bool IsInteger(this string value)
        {
            return int.TryParse(value, out _);
        }

        /// <summary>
        /// int.Parse throws on text that is null, not a number or out of range, so IsInteger is the
        /// check to make first.
        /// </summary>
        public static int AsInteger(this string value)
        {
            return int.Parse(value);
        }

        public static bool IsUInteger(this string value)
        {
            return uint.TryParse(value, out _);
        }

        public static uint AsUInteger(this string value)
        {
            return uint.Parse(value);
        }

        public static bool IsFloat(this string value)
        {
            // NumberStyles.Any with the current culture accepts group separators, currency
            // symbols, exponents and parentheses. In an en-US culture, "1,234.5" gives 1234.5.
            return float.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out _);
        }

        public static float AsFloat(this string value)
        {
            // Invalid text gives NaN instead of an exception, so the result needs a float.IsNaN
            // check.
            if (!IsFloat(value))
            {
                return float.NaN;
            }

            return float.Parse(value, NumberStyles.Any, CultureInfo.CurrentCulture);
        }

        public static float AsFloat(this string value, float defaultValue)
        {
            if (!float.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var output))
            {
                return defaultValue;
            }

            return output;
        }

        public static bool IsDouble(this string value)
        {
            return double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out _);
        }

        public static double AsDouble(this string value)
        {
            if (!IsDouble(value))
            {
                return double.NaN;
            }

            return double.Parse(value, NumberStyles.Any, CultureInfo.CurrentCulture);
        }

        public static double AsDouble(this string value, double defaultValue)
        {
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var output))
            {
                return defaultValue;
            }

            return output;
        }

        public static string SplitCamelCase(this string str)
        {
            // The first pass separates a run of capitals from a following capitalised word. The
            // second pass splits a lowercase letter from the next character that is not lowercase.
            // For example, "myXMLFile" becomes "myXML File" and then "my XML File".
            var result = Regex.Replace(str, "(\\P{Ll})(\\P{Ll}\\p{Ll})", "$1 $2");
            return Regex.Replace(result, @"(\p{Ll})(\P{Ll})", "$1 $2");
        }

        public static T AsEnum<T>(this string str, T defaultValue) where T : struct
        {
            // Parsing ignores case. Enum.TryParse also accepts numeric text, even for values that
            // no member defines.
            if (!Enum.TryParse(str, true, out T val))
            {
                return defaultValue;
            }

            return val;
        }

        public static bool AsBool(this string str, bool defaultValue)
        {
            // Only "true" or "false", in any case, are accepted, so "1" or "yes" gives the
            // default.
            if (!bool.TryParse(str, out bool result))
            {
                return defaultValue;
            }

            return result;
        }

        public static bool HasArgument(this string[] arguments, string argument)
        {
            // Matching is by prefix, so "/debug" also matches "/debugger".
            return arguments.Any(a => a.StartsWith(argument));
        }

        public static string GetArgumentValue(this string[] arguments, string argument)
        {
            var stringArgument = arguments.FirstOrDefault(a => a.StartsWith(argument));

            if (!string.IsNullOrWhiteSpace(stringArgument))
            {
                // The split happens at the first colon only, so "/size:10:20" yields "10:20". A
                // matching argument with no colon gives null.
                var parts = stringArgument.Split(new[] { ':' }, 2);
                return parts.Length > 1 ? parts[1] : null;
            }

            return null;
        }

        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            // An empty value is found at index 0, so the method returns true for it.
            return source.IndexOf(value, comparisonType) >= 0;
        }

        #endregion Public
    }
}
