/*
 * Dims an element when a bool is false. The parameter string gives the opacity to use. True, a
 * missing parameter or unparsable text give full opacity, 1.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
    [ValueConversion(typeof(bool), typeof(double))]
    public class FalseToOpacity : MarkupExtension, IValueConverter
    {
        private static FalseToOpacity _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new FalseToOpacity());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null || value == null)
                return 1.0;
            // Parses the parameter with the binding's culture, so "0.3" under a culture with a
            // comma decimal separator fails and yields 1.0.
            return !(bool) value && double.TryParse((string) parameter, NumberStyles.Float, culture, out var opacity)
                ? opacity
                : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An opacity of 1.0 or more reads back as true, anything lower as false.
            return value != null && (double)value >= 1.0;
        }
    }
}
