/*
 * Formats plain numbers without units for display, and parses edited text back into the binding's
 * numeric type. Integer types print with the "D" format. Float, double and numeric text use
 * GetFormat, where a UnitsConvertersDecimalFormatOverride parameter picks the format and any other
 * parameter falls back to the culture's decimal count. ConvertBack returns numbers unchanged and
 * turns text into the target type, bounded by that type's range.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    [ValueConversion(typeof(double), typeof(string))]
    [ValueConversion(typeof(string), typeof(double))]
    [ValueConversion(typeof(string), typeof(string))]
    [ValueConversion(typeof(int), typeof(int))]
    [ValueConversion(typeof(int), typeof(string))]
    [ValueConversion(typeof(uint), typeof(uint))]
    [ValueConversion(typeof(uint), typeof(string))]
    [ValueConversion(typeof(short), typeof(short))]
    [ValueConversion(typeof(short), typeof(string))]
    [ValueConversion(typeof(ushort), typeof(ushort))]
    [ValueConversion(typeof(ushort), typeof(string))]
    [ValueConversion(typeof(float), typeof(float))]
    [ValueConversion(typeof(float), typeof(string))]
    [ValueConversion(typeof(byte), typeof(byte))]
    [ValueConversion(typeof(byte), typeof(string))]
    public class UnitlessConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// One shared instance for all XAML uses, since the class keeps no instance state.
        /// </summary>
        private static UnitlessConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new UnitlessConverter());
        }

        /// <summary>
        /// Maps each override member to a .NET format string. A member without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetFormat(object parameter)
        {
            if (parameter is UnitsConvertersDecimalFormatOverride previewFormatOverride)
            {
                // ReSharper disable once SwitchStatementMissingSomeCases
                switch (previewFormatOverride)
                {
                    case UnitsConvertersDecimalFormatOverride.F0:
                        return "F0";
                    case UnitsConvertersDecimalFormatOverride.F1:
                        return "F1";
                    case UnitsConvertersDecimalFormatOverride.F2:
                        return "F2";
                    case UnitsConvertersDecimalFormatOverride.F3:
                        return "F3";
                    case UnitsConvertersDecimalFormatOverride.F4:
                        return "F4";
                    case UnitsConvertersDecimalFormatOverride.C:
                        // Standard currency format, using the current culture's symbol and decimal
                        // digits.
                        return "C";
                    case UnitsConvertersDecimalFormatOverride.Angle:
                        // Angle takes its format from AngleUnitsConverter.GetFormat.
                        return AngleUnitsConverter.GetFormat();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // With no parameter or one of another type, NumberDecimalDigits of 2 gives "F2", so
            // 3.14159 shows as "3.14".
            return $"F{CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits}";
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            switch (value)
            {
                // Integer types ignore the parameter. "D" prints all digits with no decimals, so
                // 42 gives "42".
                case byte newValue:
                    return newValue.ToString("D");
                case int newValue:
                    return newValue.ToString("D");
                case uint newValue:
                    return newValue.ToString("D");
                case short newValue:
                    return newValue.ToString("D");
                case ushort newValue:
                    return newValue.ToString("D");
                case double newValue:
                    return newValue.ToString(GetFormat(parameter));
                case float newValue:
                    return newValue.ToString(GetFormat(parameter));
                case string newString:
                {
                    if (string.IsNullOrWhiteSpace(newString))
                        return newString;

                    // Numeric text is parsed with the invariant culture and reformatted. Blank
                    // text is returned as is, and unparsable text as the original object.
                    return !double.TryParse(newString, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) ? value : result.ToString(GetFormat(parameter));
                }
                default:
                    throw new NotSupportedException($"Value type for UnitlessConverter not supported: {value.GetType()}");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Numbers coming back keep their type. Only text is converted.
            switch (value)
            {
                case byte newValue:
                    return newValue;
                case int newValue:
                    return newValue;
                case uint newValue:
                    return newValue;
                case short newValue:
                    return newValue;
                case ushort newValue:
                    return newValue;
                case double newValue:
                    return newValue;
                case float newValue:
                    return newValue;
                case string newString:
                    // Edited text is parsed with the current culture. On failure,
                    // Binding.DoNothing keeps the source's value.
                    if (!double.TryParse(newString, NumberStyles.Any, CultureInfo.CurrentCulture, out var result))
                        return Binding.DoNothing;

                    // Each branch passes the target type's MinValue and MaxValue to MinMax before
                    // casting. The cast to an integer type then drops any fractional part toward
                    // zero.
                    if (targetType == typeof(byte))
                        return (byte)result.MinMax(byte.MinValue, byte.MaxValue);
                    if (targetType == typeof(int))
                        return (int)result.MinMax(int.MinValue, int.MaxValue);
                    if (targetType == typeof(uint))
                        return (uint)result.MinMax(uint.MinValue, uint.MaxValue);
                    if (targetType == typeof(short))
                        return (short)result.MinMax(short.MinValue, short.MaxValue);
                    if (targetType == typeof(ushort))
                        return (ushort)result.MinMax(ushort.MinValue, ushort.MaxValue);
                    // A float target narrows the double after bounding it by float.MinValue and
                    // float.MaxValue.
                    if (targetType == typeof(float))
                        return (float)result.MinMax(float.MinValue, float.MaxValue);
                    if (targetType == typeof(double))
                        return result.MinMax(double.MinValue, double.MaxValue);

                    // Target types not listed above, such as object or string, receive the parsed
                    // double.
                    return result;
                default:
                    throw new NotSupportedException($"Value type for UnitlessConverter not supported: {value.GetType()}");
            }
        }
    }
}
