/*
 * Wraps a bound Color in a new SolidColorBrush on each call and reads the Color back from a
 * SolidColorBrush. Null passes through as null in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Converters
{
	[ValueConversion(typeof(Color), typeof(Brush))]
	public class ColorToBrushConverter : MarkupExtension, IValueConverter
	{
		private static ColorToBrushConverter _converter;

		public ColorToBrushConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new ColorToBrushConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A non-null value that is not a Color makes the cast throw.
			return value != null ? new SolidColorBrush((Color) value) : null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any brush that is not a SolidColorBrush makes this cast throw.
			var brush = (SolidColorBrush) value;

			return brush?.Color;
		}
	}
}
