using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quaneren.Presentation.Core.Converters
{
    /// <summary>
    /// Turns a zoom stroke thickness into a margin that centres a shape of the given view size on
    /// its position: left and top are minus half the scaled width and height.
    /// </summary>
    [ValueConversion(typeof(double), typeof(Thickness))]
    public class ScaledMarginConverter : IValueConverter
    {
        private readonly Point _relativePoint;

        public ScaledMarginConverter(Point relativePoint)
        {
            _relativePoint = relativePoint;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var thickness = System.Convert.ToDouble(value, culture);
            return new Thickness(-0.5 * _relativePoint.X * thickness, -0.5 * _relativePoint.Y * thickness, 0.0, 0.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
