/*
 * Turns a bool into a font weight for bindings. True gives the weight passed as
 * ConverterParameter, and anything else gives Normal. ConvertBack reports true only when the
 * weight equals that parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
	[ValueConversion(typeof(bool), typeof(FontWeight))]
	public class BooleanToFontWeightConverter : MarkupExtension, IValueConverter
	{
		private static BooleanToFontWeightConverter _converter;

		public BooleanToFontWeightConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new BooleanToFontWeightConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((value == null) || !(value is bool))
			{
				return FontWeights.Normal;
			}

			var isBold = (bool) value;

			// True returns the ConverterParameter object unchanged, so a missing parameter yields
			// null.
			return isBold ? parameter : FontWeights.Normal;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((value == null) || !(value is FontWeight))
			{
				return false;
			}

			var weight = (FontWeight) value;

			// Equals with a parameter that is not a FontWeight, such as a plain string, gives
			// false.
			return weight.Equals(parameter);
		}
	}
}
