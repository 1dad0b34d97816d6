/*
 * Formats lengths held in native units for display in a chosen length unit, and parses edited text
 * back to native values. A LengthUnits binding parameter selects a converter through
 * Units.GetUnits. Without one, the static CurrentConverter shared by all bindings is used, and
 * with neither, values pass through unchanged. Decimal places come from LengthUnitsDigitCount for
 * the unit, or from the current culture when no converter is passed to GetFormat. The static
 * FromNative helpers give code the same formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Quaneren.Core;
using LengthConverter = Quaneren.Core.LengthConverter;

namespace Quaneren.Presentation.Core.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    [ValueConversion(typeof(double), typeof(string))]
    [ValueConversion(typeof(string), typeof(double))]
    [ValueConversion(typeof(string), typeof(string))]
    [ValueConversion(typeof(float), typeof(float))]
    [ValueConversion(typeof(float), typeof(string))]
    public class LengthUnitsConverter : MarkupExtension, IValueConverter
    {
        private static LengthUnitsConverter _converter;

        /// <summary>
        /// Read at each conversion by every binding that has no LengthUnits parameter.
        /// </summary>
        public static LengthConverter CurrentConverter { get; set; }

        /// <summary>
        /// Write-only from outside. GetFormat indexes it, so it must hold an entry for the unit of
        /// any converter passed there, or the lookup throws.
        /// </summary>
        public static IReadOnlyDictionary<LengthUnits, ushort> LengthUnitsDigitCount { private get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return GetSingleton();
        }

        public static LengthUnitsConverter GetSingleton()
        {
            return _converter ?? (_converter = new LengthUnitsConverter());
        }

        /// <summary>
        /// With a converter, a LengthUnitsDigitCount entry of 3 for its unit gives "F3". Without
        /// one, the culture's NumberDecimalDigits is used, so 2 gives "F2".
        /// </summary>
        public static string GetFormat(LengthConverter converter = null)
        {
            var decimals = converter != null ? LengthUnitsDigitCount[converter.Units] : CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;
            return $"F{decimals}";
        }

        /// <summary>
        /// Converts through CurrentConverter but formats with the culture's decimal count, not the
        /// unit's. The two-argument overload uses the unit's count.
        /// </summary>
        public static string FromNative(double value)
        {
            return CurrentConverter != null
                ? CurrentConverter.FromNative(value).ToString(GetFormat())
                : value.ToString(GetFormat());
        }

        public static string FromNative(LengthConverter converter, double value)
        {
            return converter != null
                ? converter.FromNative(value).ToString(GetFormat(converter))
                : value.ToString(GetFormat());
        }

        private static object ConvertWithConverter(LengthConverter converter, object value)
        {
            // Null, UnsetValue or no converter return the value untouched.
            if (value == null || value == DependencyProperty.UnsetValue || converter == null)
                return value;

            switch (value)
            {
                case float newValue:
                    // NaN shows as an empty string, leaving the field blank.
                    return float.IsNaN(newValue) ? string.Empty : converter.FromNative(newValue).ToString(GetFormat(converter));
                case double newValue:
                    return double.IsNaN(newValue) ? string.Empty : converter.FromNative(newValue).ToString(GetFormat(converter));
                case string newString:
                {
                    if (string.IsNullOrWhiteSpace(newString))
                        return newString;

                    // Text is parsed with the invariant culture and then converted and formatted
                    // like a number. Blank or unparsable text is returned unchanged.
                    return !double.TryParse(newString, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) ? value : FromNative(converter, result);
                }
                default:
                    throw new NotSupportedException($"Value type {value.GetType()} for LengthUnitsConverter not supported.");
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A LengthUnits parameter overrides CurrentConverter for this one binding.
            if (parameter is LengthUnits lengthUnits)
                return ConvertWithConverter(Units.GetUnits(lengthUnits), value);
            return ConvertWithConverter(CurrentConverter, value);
        }

        private static object ConvertBackWithConverter(LengthConverter converter, object value)
        {
            if (value == null || value == DependencyProperty.UnsetValue || converter == null)
                return value;

            switch (value)
            {
                case float newValue:
                    // Numbers go to native units without formatting. The result type is whatever
                    // ToNative returns.
                    return converter.ToNative(newValue);
                case double newValue:
                    return converter.ToNative(newValue);
                case string newString:
                    // Edited text is parsed with the current culture. On failure,
                    // Binding.DoNothing keeps the source's old value.
                    return !double.TryParse(newString, NumberStyles.Any, CultureInfo.CurrentCulture, out var result) ? Binding.DoNothing : converter.ToNative(result);
                default:
                    throw new NotSupportedException($"Value type {value.GetType()} for LengthUnitsConverter not supported.");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is LengthUnits lengthUnits)
                return ConvertBackWithConverter(Units.GetUnits(lengthUnits), value);
            return ConvertBackWithConverter(CurrentConverter, value);
        }
    }


}
