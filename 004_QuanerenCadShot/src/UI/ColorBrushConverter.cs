/*
 * A WPF binding converter between a Color and a SolidColorBrush; input of any other type becomes
 * transparent in either direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Quaneren.CadShot.UI
{
    /// <summary>Binds a colour setting to a brush (e.g. the stroke of a found edge).</summary>
    public class ColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Color))
                return Brushes.Transparent;
            SolidColorBrush brush = new SolidColorBrush((Color)value);
            // A frozen brush is read-only, so it needs no change tracking and can be used from any
            // thread.
            brush.Freeze();
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush brush = value as SolidColorBrush;
            return brush == null ? Colors.Transparent : brush.Color;
        }
    }
}
