using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

using Quaneren.Core;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Mathematics;

using _ = Quaneren.Core.Properties.Resources;

namespace Quaneren.Presentation.Core.Converters
{
    #region Serialization/Deserialization/ToString Conversion Converters

    /// <summary>
    /// Converts a <see cref="DistanceUnits"/> enum to a friendly string representation.
    /// </summary>
    [ValueConversion(typeof(DistanceUnits), typeof(string))]
    public class FriendlyDistanceUnitName : MarkupExtension, IValueConverter
    {
        #region Private Fields

        /// <summary>
        /// One instance per converter type is cached here and handed to every XAML use, so the
        /// converter must keep no per-binding state.
        /// </summary>
        private static FriendlyDistanceUnitName _converter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="FriendlyDistanceUnitName"/>.
        /// </summary>
        public FriendlyDistanceUnitName()
        {

        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="FriendlyDistanceUnitName"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The instance the XAML parser just built is dropped in favour of the cached one. The
            // first call fills the cache.
            return _converter ??= new FriendlyDistanceUnitName();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts a <see cref="DistanceUnits"/> enum to a friendly string representation.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A string value, or null, shows as empty text and never reaches the enum cast below.
            // That cast throws InvalidCastException for any other value that is not a
            // DistanceUnits.
            if (value is string || value == null)
            {
                return "";
            }
            // Every value other than Percentage and Fractional shows the distance label, including
            // numbers outside the defined members.
            switch ((DistanceUnits)value)
            {
                case DistanceUnits.Percentage:
                    return _.NotchUnitPercentage;
                case DistanceUnits.Fractional:
                    return _.NotchUnitFractional;
                default:
                    return _.NotchUnitDistance;
            }
        }

        /// <summary>
        /// Converts a friendly string to a <see cref="DistanceUnits"/> enum.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not text, null included, falls back to Distance.
            if (!(value is string unit))
            {
                return DistanceUnits.Native;
            }
            // Matching uses the same resource strings that Convert returns, ignoring case under
            // the current culture, so a shown label converts back to its own unit. Unrecognised
            // text becomes Distance, the same fallback Convert uses.
            if (unit.Equals(_.NotchUnitPercentage, StringComparison.CurrentCultureIgnoreCase))
            {
                return DistanceUnits.Percentage;
            }
            return unit.Equals(_.NotchUnitFractional, StringComparison.CurrentCultureIgnoreCase) ? DistanceUnits.Fractional : DistanceUnits.Native;
        }

        #endregion IValueConverter
    }

    /// <summary>
    /// Converts an <see cref="IList"/> to <see cref="bool"/> where <see langword="true"/> is returned if the <see cref="IList"/>
    /// has more items than the supplied <see langword="int"/> parameter.
    /// </summary>
    [ValueConversion(typeof(IList), typeof(bool))]
    public class ListCountToBoolean : MarkupExtension, IValueConverter
    {
        #region Private Fields

        /// <summary>
        /// Cached once and shared by every XAML use, like the other converters here.
        /// </summary>
        private static ListCountToBoolean _converter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="ListCountToBoolean"/>.
        /// </summary>
        public ListCountToBoolean()
        {
        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="ListCountToBoolean"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ??= new ListCountToBoolean();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts an <see cref="IList"/> to <see cref="bool"/> where <see langword="true"/> is returned
        /// if the <see cref="IList"/> has more items than the supplied <see langword="int"/> parameter.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, and any value that does not implement IList, gives false. A sequence exposed
            // only as IEnumerable counts as having no items.
            if (!(value is IList list))
            {
                return false;
            }
            // The parameter must be a boxed int, for example from x:Int32. A plain
            // ConverterParameter string is not an int, so it falls through to the non-empty test.
            // With 3 items, parameter 2 gives true and parameter 3 gives false.
            if (parameter is int compareCount)
            {
                return list.Count > compareCount;
            }
            return list.Count > 0;
        }

        /// <summary>
        /// Converts back... IF THIS EVER GETS CALLED, THEN WE DID MORE HERE THAN WE THOUGHT!
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must stay one-way, because a two-way update that reaches here throws.
            throw new NotImplementedException();
        }

        #endregion IValueConverter
    }

    /// <summary>
    /// Converts a <see cref="PositiveDouble"/> to <see cref="double"/>.
    /// </summary>
    [ValueConversion(typeof(PositiveDouble), typeof(double))]
    public class PositiveDoubleToDouble : MarkupExtension, IValueConverter
    {
        #region Private Fields

        private static PositiveDoubleToDouble _converter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="PositiveDoubleToDouble"/>.
        /// </summary>
        public PositiveDoubleToDouble()
        {
        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="PositiveDoubleToDouble"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ??= new PositiveDoubleToDouble();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts a <see cref="PositiveDouble"/> to <see cref="double"/>.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // There is no null or type check. The value must be a boxed PositiveDouble or the cast
            // throws.
            return (double)(PositiveDouble)value;
        }

        /// <summary>
        /// Converts a <see cref="double"/> back to a <see cref="PositiveDouble"/>.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing needs exactly a double. A boxed int or a string from the target throws
            // InvalidCastException.
            return new PositiveDouble((double)value);
        }

        #endregion IValueConverter
    }

    #endregion Serialization/Deserialization/ToString Conversion Converters

    /// <summary>
    /// Converts an <see cref="System.Collections.IEnumerable"/> into a reduced enumerable based on parameter.
    /// </summary>
    public class ReducedItemDisplay : MarkupExtension, IValueConverter
    {
        #region Private Fields

        private static ReducedItemDisplay _converter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="ReducedItemDisplay"/>.
        /// </summary>
        public ReducedItemDisplay()
        {
        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="ReducedItemDisplay"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ??= new ReducedItemDisplay();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts an <see cref="System.Collections.IEnumerable"/> into a reduced enumerable based on parameter.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The count comes from a boxed int, or from a string parsed with the current culture.
            // A null parameter or non-numeric text throws.
            var take = parameter is int p ? p : int.Parse((string)parameter);
            // The value must be an IEnumerable<object>. Through covariance that includes
            // collections of reference types, but a List<int> or a non-generic IEnumerable throws
            // InvalidCastException. Take is deferred, so the result re-reads the source each time
            // it is enumerated. A count of zero or less yields nothing, and a count above the item
            // total yields every item.
            return ((System.Collections.Generic.IEnumerable<object>)value).Take(take);
        }

        /// <summary>
        /// Converts back... IF THIS EVER GETS CALLED, THEN WE DID MORE HERE THAN WE THOUGHT!
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion IValueConverter
    }

    /// <summary>
    /// Converts a <see cref="Type"/> to <see cref="bool"/> indicating whether the target <see cref="Type"/> is selected.
    /// <para />
    /// If the value is destined to be unset, pass <see cref="DependencyProperty.UnsetValue"/> to <see cref="ConvertBack"/> from the binding.
    /// This will prevent selecting every other item (i.e. less than 2) from automatically.
    /// </summary>
    public class TypeToBoolean : MarkupExtension, IValueConverter
    {
        #region Private Fields

        private static TypeToBoolean _converter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="TypeToBoolean"/>.
        /// </summary>
        public TypeToBoolean()
        {
        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="TypeToBoolean"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ??= new TypeToBoolean();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts a <see cref="Type"/> to <see cref="bool"/>, indicating whether the target <see cref="Type"/> is selected.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Type objects are compared with ==, so a derived type does not match its base type.
            // Both null gives true, and a value or parameter that is not a Type throws on the
            // cast.
            return (Type)value == (Type)parameter;
        }

        /// <summary>
        /// Converts the supplied <see cref="bool"/> into a <see cref="Type"/>.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking returns UnsetValue instead of a type, so the source keeps whatever type
            // another checked item wrote. Checking, or any value that is not a bool, writes the
            // parameter type.
            return value is bool b && !b ? DependencyProperty.UnsetValue : parameter;
        }

        #endregion IValueConverter
    }

    /// <summary>
    /// Converts a <see langword="bool"/> to a <see cref="Visibility"/> enum; <see langword="true"/> becomes 
    /// <see cref="Visibility.Visible"/>, <see langword="false"/> becomes <see cref="Visibility.Hidden"/>
    /// </summary>
    public class BooleanToVisibilityHiddenConverter : MarkupExtension, IValueConverter
    {
        #region Private Fields

        private static BooleanToVisibilityHiddenConverter _converter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="BooleanToVisibilityHiddenConverter"/>.
        /// </summary>
        public BooleanToVisibilityHiddenConverter()
        {
        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="BooleanToVisibilityHiddenConverter"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ??= new BooleanToVisibilityHiddenConverter();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts a <see langword="bool"/> to a <see cref="Visibility"/> enum; <see langword="true"/> becomes 
        /// <see cref="Visibility.Visible"/>, <see langword="false"/> becomes <see cref="Visibility.Hidden"/>
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden keeps the element's layout space, unlike Collapsed. A null or non-bool value
            // throws on the unbox.
            return (bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Converts back a <see cref="Visibility"/> enum to a <see langword="bool"/>; <see cref="Visibility.Visible"/>
        /// becomes <see langword="true"/>, anything else becomes <see langword="false"/>
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both Hidden and Collapsed come back as false.
            return ((Visibility)value == Visibility.Visible ? 1 : 0) != 0;
        }

        #endregion IValueConverter
    }

    /// <summary>
    /// Converts the enum value and the parameter to <see cref="Visibility"/>; <see cref="Visibility.Visible"/> is used when the two entities are equal
    /// while <see cref="Visibility.Collapsed"/> is used otherwise.
    /// </summary>
    public class EnumVisibilityCollapsedConverter : MarkupExtension, IValueConverter
    {
        #region Private Fields

        /// <summary>
        /// Cached once and shared by every XAML use, although the field name differs from the other
        /// converters.
        /// </summary>
        private static EnumVisibilityCollapsedConverter _collapsedConverter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="EnumVisibilityCollapsedConverter"/>.
        /// </summary>
        public EnumVisibilityCollapsedConverter()
        {
        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="EnumVisibilityCollapsedConverter"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _collapsedConverter ??= new EnumVisibilityCollapsedConverter();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts the enum value and the parameter to <see cref="Visibility"/>; <see cref="Visibility.Visible"/> is used when the two entities are equal
        /// while <see cref="Visibility.Collapsed"/> is used otherwise.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Equals on boxed enums also compares the enum type, so equal numbers from different
            // enum types stay Collapsed. The parameter must be an enum instance, for example from
            // x:Static. A plain string ConverterParameter never matches.
            return value is Enum enumValue && parameter is Enum enumParameter && enumValue.Equals(enumParameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Converts back... IF THIS EVER GETS CALLED, THEN WE DID MORE HERE THAN WE THOUGHT!
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The binding target.</param>
        /// <param name="parameter">The optional converter argument.</param>
        /// <param name="culture">The culture information associated with the conversion.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion IValueConverter
    }


    /// <summary>
    /// Converts an <see cref="HSLColor"/> to a <see cref="SolidColorBrush"/>, freezing it when possible.
    /// </summary>
    [ValueConversion(typeof(HSLColor), typeof(SolidColorBrush))]
    public class HslColorToSolidColorBrush : MarkupExtension, IValueConverter
    {
        #region Private Fields

        private static HslColorToSolidColorBrush _converter;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of <see cref="HslColorToSolidColorBrush"/>.
        /// </summary>
        public HslColorToSolidColorBrush()
        {
        }

        #endregion Constructors

        #region MarkupExtension

        /// <summary>
        /// Provides a value for the <see cref="HslColorToSolidColorBrush"/>.
        /// </summary>
        /// <param name="serviceProvider">Service provider helper that can provide services.</param>
        /// <returns>A reference to the template based on the key.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ??= new HslColorToSolidColorBrush();
        }

        #endregion MarkupExtension

        #region IValueConverter

        /// <summary>
        /// Converts an <see cref="HSLColor"/> to a <see cref="SolidColorBrush"/>, freezing it when possible.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a target of exactly Brush is converted. For any other target type,
            // SolidColorBrush included, the value passes through unconverted.
            if (targetType != typeof(Brush))
            {
                return value;
            }
            // Null, or a value that is not an HSLColor, becomes a transparent brush rather than an
            // error.
            var brushValue = value as HSLColor;
            var brush = brushValue == null ? new SolidColorBrush(Colors.Transparent) : new SolidColorBrush((Color)brushValue);
            // A frozen brush is immutable, can be shared across threads and raises no change
            // notifications.
            if (brush.CanFreeze)
            {
                brush.Freeze();
            }
            return brush;
        }

        /// <summary>
        /// Back conversion is not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must stay one-way, because a two-way update that reaches here throws.
            throw new NotImplementedException();
        }

        #endregion IValueConverter
    }
}
