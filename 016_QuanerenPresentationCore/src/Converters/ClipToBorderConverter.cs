/*
 * Builds a clip geometry from a multi-binding of width, height and CornerRadius, in that order, to
 * give a rounded rectangle of that size. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Converters
{
	public sealed class ClipToBorderConverter : MarkupExtension, IMultiValueConverter
	{
		private static ClipToBorderConverter _converter;

		public ClipToBorderConverter() { }

		public static ClipToBorderConverter Converter { get { return _converter ?? (_converter = new ClipToBorderConverter()); } }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return Converter;
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// A wrong count or wrong types return UnsetValue, which WPF treats as no value and so
			// uses the fallback.
			if ((values != null) && (values.Length == 3) && (values[0] is double) && (values[1] is double) && (values[2] is CornerRadius))
			{
				var width = (double)values[0];
				var height = (double)values[1];
				var cornerRadius = (CornerRadius)values[2];

				// A zero or negative size gives an empty geometry.
				if ((width < double.Epsilon) || (height < double.Epsilon))
				{
					return Geometry.Empty;
				}

				// Only the TopLeft radius is used, as both the X and the Y radius, for all four
				// corners.
				var geometry = new RectangleGeometry(new Rect(0, 0, width, height), cornerRadius.TopLeft, cornerRadius.TopLeft);
				geometry.Freeze();

				return geometry;
			}

			return DependencyProperty.UnsetValue;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
