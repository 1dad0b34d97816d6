using System;
using System.Globalization;
using System.Windows.Data;

namespace Quaneren.Presentation.Core.Converters
{
    /// <summary>
    /// Multiplies a zoom stroke thickness by a fixed size, so a shape bound to it keeps that size
    /// in view pixels at every zoom.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class ScaledThicknessConverter : IValueConverter
    {
        private readonly double _relativeSize;

        public ScaledThicknessConverter(double relativeSize)
        {
            _relativeSize = relativeSize;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, culture) * _relativeSize;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value, culture) / _relativeSize;
        }
    }
}
