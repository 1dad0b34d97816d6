/*
 * Binds enum values to boolean controls such as radio buttons or check boxes, with the binding
 * parameter naming the enum member each control stands for. Both converters share the static
 * helpers. The inverse one swaps directions: its Convert turns a bool into an enum and its
 * ConvertBack turns an enum into a bool.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
    internal static class EnumBooleanConverterUtilities
    {
        internal static object ConvertEnumToBoolean(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;

            var valueType = value.GetType();

            // Flags enums test membership instead of equality: value Read|Write with parameter
            // Write gives true. A zero-valued parameter always gives true, as HasFlag defines.
            if (valueType.GetCustomAttributes<FlagsAttribute>().Any())
            {
                if (value is System.Enum v && parameter is System.Enum p)
                    return v.HasFlag(p);
                if (value is System.Enum fv && parameter is string s)
                    return fv.HasFlag((System.Enum)System.Enum.Parse(valueType, s));
            }

            //Guard statements
            if (!System.Enum.IsDefined(valueType, value))
                return DependencyProperty.UnsetValue;

            // Reached for non-flags enums, and for flags enums whose parameter is neither an enum
            // nor a string. Undefined values, such as combined flags, have already become
            // UnsetValue. Otherwise the parameter's text is parsed as the value's enum type and
            // compared, so value Red with parameter "Red" gives true. A null parameter throws
            // here.
            return System.Enum.Parse(valueType, parameter.ToString()).Equals(value);
        }

        internal static object ConvertBooleanToEnum(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false bool returns UnsetValue, so clearing a control does not set the source.
            // True, or any non-bool value, continues.
            if (value is bool boolValue && !boolValue)
                return DependencyProperty.UnsetValue;

            // An enum parameter is returned as is. A string parameter is parsed into targetType,
            // so "Blue" becomes the Blue member.
            return !(parameter is string) ? parameter : System.Enum.Parse(targetType, parameter.ToString());
        }
    }

    public class EnumBooleanConverter : MarkupExtension, IValueConverter
    {
        private static EnumBooleanConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new EnumBooleanConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return EnumBooleanConverterUtilities.ConvertEnumToBoolean(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return EnumBooleanConverterUtilities.ConvertBooleanToEnum(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// Mirror of EnumBooleanConverter for bindings whose source is the bool and whose target is the
    /// enum.
    /// </summary>
    public class InverseEnumBooleanConverter : MarkupExtension, IValueConverter
    {
        private static InverseEnumBooleanConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new InverseEnumBooleanConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return EnumBooleanConverterUtilities.ConvertBooleanToEnum(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return EnumBooleanConverterUtilities.ConvertEnumToBoolean(value, targetType, parameter, culture);
        }
    }
}
