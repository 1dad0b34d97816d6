/*
 * Converts angles between a native value and the display units chosen by the static
 * CurrentConverter, for WPF bindings, and can be used directly in XAML as a markup extension.
 * Convert turns a double or a numeric string into text with two decimals. ConvertBack maps user
 * text or a double back to native. Until CurrentConverter is set, both directions return values
 * unchanged.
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
	public class AngleUnitsConverter : MarkupExtension, IValueConverter
	{
		/// <summary>
		/// Shared instance that ProvideValue creates on first use, so every XAML use gets the same
		/// converter.
		/// </summary>
		private static AngleUnitsConverter _converter;

		public AngleUnitsConverter() { }

		/// <summary>
		/// Read on every call, so a new value here affects all bindings using this converter from
		/// their next conversion.
		/// </summary>
		public static AngleConverter CurrentConverter { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new AngleUnitsConverter());
		}

		public static string GetFormat()
		{
			return "F2";
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((value == null) || (CurrentConverter == null))
			{
				return value;
			}

			switch (value)
			{
				case double doubleValue:
					var converted = CurrentConverter.FromNative(doubleValue);

					// The result is always a string with two fixed decimals, even for a double
					// target; for example, a converted 90 becomes "90.00".
					return converted.ToString(GetFormat());
				case string stringValue:
					if (string.IsNullOrWhiteSpace(stringValue))
					{
						return stringValue;
					}

					// Convert parses with the invariant culture, and text that fails to parse is
					// returned as given.
					if (!double.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
					{
						return value;
					}

					return CurrentConverter.FromNative(result).ToString(GetFormat());
				default:
					throw new NotSupportedException("Value type for AngleUnitsConverter not supported.");
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((value == null) || (CurrentConverter == null))
			{
				return value;
			}

			switch (value)
			{
				case double originalValue:
					return CurrentConverter.ToNative(originalValue);
				case string stringValue:
					// ConvertBack parses with the current culture; a failed parse returns
					// Binding.DoNothing, so the bound source keeps its old value.
					if (!double.TryParse(stringValue, NumberStyles.Any, CultureInfo.CurrentCulture, out var result))
					{
						return Binding.DoNothing;
					}

					return CurrentConverter.ToNative(result);
				default:
					throw new NotSupportedException("Value type not supported.");
			}
		}
	}
}
