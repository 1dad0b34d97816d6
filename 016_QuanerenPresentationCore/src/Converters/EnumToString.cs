/*
 * Compares a bound enum value with EnumToStringParameter.EnumValue and returns the parameter's
 * True object on a match and its False object otherwise. Despite the name, the result can be any
 * object. A missing parameter or a non-enum value gives null, and ConvertBack is not implemented.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
    public class EnumToStringParameter
    {
        public EnumToStringParameter() { }

        public EnumToStringParameter(Enum enumValue, object trueValue, object falseValue)
        {
            EnumValue = enumValue;
            True = trueValue;
            False = falseValue;
        }

        public Enum EnumValue { get; set; }

        public object True { get; set; }

        public object False { get; set; }
    }

    public class EnumToString : MarkupExtension, IValueConverter
	{
		private static EnumToString _converter;

		public EnumToString() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new EnumToString());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is EnumToStringParameter param))
            {
                return null;
            }

            if (!(value is Enum enumValue))
            {
                return null;
            }

            // Equals on boxed enums compares both type and value; for example, EnumValue Mode.A
            // against a bound Mode.A returns True, and against Mode.B returns False.
            return !param.EnumValue.Equals(enumValue) ? 
                param.False : param.True;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
