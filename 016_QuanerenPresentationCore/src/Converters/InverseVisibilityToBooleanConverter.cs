/*
 * Inverts visibility into a boolean: Visible gives false, and Hidden or Collapsed give true. Back,
 * true gives Hidden and false gives Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
    public class InverseVisibilityToBooleanConverter : MarkupExtension, IValueConverter
    {
        private static InverseVisibilityToBooleanConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new InverseVisibilityToBooleanConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a Visibility, or the cast throws.
            return (Visibility) value != Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True maps to Hidden, not Collapsed, so the element keeps its layout space.
            return (bool) value ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
