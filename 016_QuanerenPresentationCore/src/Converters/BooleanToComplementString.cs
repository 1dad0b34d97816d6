/*
 * Maps a bool to one of the two strings in a BooleanToStringParameter, picking the opposite one:
 * true yields the False text and false yields the True text. A missing parameter or a non-bool
 * value gives null, and converting back is not implemented.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
    public class BooleanToComplementString : MarkupExtension, IValueConverter
    {
        private static BooleanToComplementString _converter;

        public BooleanToComplementString() { }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new BooleanToComplementString());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
	        if (!(parameter is BooleanToStringParameter param))
	        {
		        return null;
	        }

	        if (!(value is bool complement))
	        {
		        return null;
	        }

	        // The pick is inverted: with False set to "Off", a value of true returns "Off".
	        return complement ? param.False : param.True;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
