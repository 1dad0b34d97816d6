/*
 * Shows the target when the bound value is non-null and collapses it when the value is null;
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
	public class ObjectToVisibilityConverter : MarkupExtension, IValueConverter
	{
		private static ObjectToVisibilityConverter _converter;

		public ObjectToVisibilityConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new ObjectToVisibilityConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any non-null value counts as present, including false, 0 and an empty string.
			return value != null ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
