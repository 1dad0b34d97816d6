/*
 * Converts a WPF Color to a SolidColorBrush and back for bindings. It is also a markup extension,
 * so XAML can use it inline, and each use returns one shared instance kept in a static field.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Quaneren.CadShotVision.Converters
{
    [ValueConversion(typeof(Color), typeof(Brush))]
    public class ColorToBrushConverter : MarkupExtension, IValueConverter
    {
        private static ColorToBrushConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ColorToBrushConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives a null brush; any value that is not a boxed Color makes the
            // unboxing cast throw.
            return value != null ? new SolidColorBrush((Color)value) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value that is not a SolidColorBrush makes this cast throw; null passes
            // through and yields a null Color.
            var brush = (SolidColorBrush) value;
            return brush != null ? brush.Color : (Color?)null;
        }
    }
}
