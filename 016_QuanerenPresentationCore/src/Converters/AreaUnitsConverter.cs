/*
 * Shows area values, stored in native units, in the units of the static CurrentConverter, and
 * turns edited values back into native area values for WPF bindings. Convert uses the same decimal
 * count that lengths get without a converter. ConvertBack parses text with the current culture.
 * Until CurrentConverter is set, values pass through unchanged in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    public class AreaUnitsConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// One lazily created instance is handed to every XAML use, since the class keeps no
        /// instance state.
        /// </summary>
        private static AreaUnitsConverter _converter;

        public static AreaConverter CurrentConverter { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new AreaUnitsConverter());
        }

        /// <summary>
        /// Delegates to LengthUnitsConverter.GetFormat with no converter, so the decimals come from
        /// the current culture: NumberDecimalDigits of 2 gives "F2".
        /// </summary>
        public static string GetFormat()
        {
            return LengthUnitsConverter.GetFormat();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || CurrentConverter == null)
                return value;

            switch (value)
            {
                case double newValue:
                    // Returns a formatted string rather than a double: a FromNative result of 12.5
                    // with "F2" gives "12.50".
                    return CurrentConverter.FromNative(newValue).ToString(GetFormat());
                case string newString:
                {
                    if (string.IsNullOrWhiteSpace(newString))
                        return newString;

                    // Text is read with the invariant culture and NumberStyles.Any. Text that
                    // fails to parse comes back as the original object, unconverted.
                    return !double.TryParse(newString, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) ? value : CurrentConverter.FromNative(result).ToString(GetFormat());
                }
                default:
                    throw new NotSupportedException("Value type for AreaUnitsConverter not supported.");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || CurrentConverter == null)
                return value;

            switch (value)
            {
                case double newValue:
                    return CurrentConverter.ToNative(newValue);
                case string newString:
                    // Unparsable text yields Binding.DoNothing, so the source property keeps its
                    // current value.
                    return !double.TryParse(newString, NumberStyles.Any, CultureInfo.CurrentCulture, out var result) ? Binding.DoNothing : CurrentConverter.ToNative(result);
                default:
                    throw new NotSupportedException("Value type not supported.");
            }
        }
    }
}
