/*
 * Picks one of two strings for a bool binding and defines the BooleanToStringParameter that
 * carries them. False maps to its False text and true to its True text. A missing parameter or a
 * non-bool value yields null, and converting back is not implemented.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
	public class BooleanToString : MarkupExtension, IValueConverter
	{
		private static BooleanToString _converter;

		public BooleanToString() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new BooleanToString());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(parameter is BooleanToStringParameter param))
			{
				return null;
			}

			if (!(value is bool boolean))
			{
				return null;
			}

			return !boolean ? 
				param.False : param.True;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Holds the two texts; the parameterless constructor lets XAML set False and True as
	/// properties.
	/// </summary>
	public class BooleanToStringParameter
	{
		public BooleanToStringParameter() { }

		public BooleanToStringParameter(string falseValue, string trueValue)
		{
			False = falseValue;
			True = trueValue;
		}

		public string False { get; set; }

		public string True { get; set; }
	}
}
