/*
 * Shows the target only when a bound Type, or the exact runtime type of a bound object, equals the
 * Type passed as ConverterParameter. Otherwise, and for null, it collapses. Converting back is not
 * implemented.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
	public class TypeToCollapsedVisibilityConverter : MarkupExtension, IValueConverter
	{
		private static TypeToCollapsedVisibilityConverter _converter;

		public TypeToCollapsedVisibilityConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new TypeToCollapsedVisibilityConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value)
			{
				case null:
					return Visibility.Collapsed;
				case Type type:
					return type.Equals(parameter) ? Visibility.Visible : Visibility.Collapsed;
			}

			// Only an exact type match counts: an instance of a subclass does not match a
			// parameter of its base type.
			return value.GetType().Equals(parameter) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
