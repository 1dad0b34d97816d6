/*
 * Returns the Name of a bound FrameworkElement as a key for a shared size group, first assigning a
 * generated name if the element has none. Values that are not elements give null, and ConvertBack
 * returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
	public class FrameworkElementToSharedSizeGroupConverter : MarkupExtension, IValueConverter
	{
		private static FrameworkElementToSharedSizeGroupConverter _converter;

		public FrameworkElementToSharedSizeGroupConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new FrameworkElementToSharedSizeGroupConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is System.Windows.FrameworkElement element))
			{
				return null;
			}

			if (string.IsNullOrEmpty(element.Name))
			{
				// The "a" prefix and the underscores make a valid name, since a GUID may start
				// with a digit and contains hyphens. The element keeps this name, so later calls
				// return the same key.
				element.Name = "a" + Guid.NewGuid().ToString().Replace('-', '_');
			}

			return element.Name;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
