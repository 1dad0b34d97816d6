/*
 * Displays enum values as their DescriptionAttribute text, translated through
 * ResourceManagerHelper when a translation exists, and maps a displayed description back to its
 * enum member. Convert handles a single value, or a sequence of values for list sources.
 * ConvertBack searches every member of the target enum. ResourceManagerHelper must be initialized
 * before any description is requested, or GetEnumDescription throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
    /// <summary>
    /// Accept Enum value and convert it to description as defined in each
    /// enum's System.ComponentModel.DescriptionAttribute.
    /// </summary>
    /// <see cref="http://stackoverflow.com/questions/1418259/how-to-create-wpf-using-enum-values-as-binding-source"/>
    /// <see cref="http://stackoverflow.com/questions/7263797/enum-localization-using-resources"/>
    /// <see cref="http://www.codeproject.com/Articles/36415/Localizing-Enum-Descriptions"/>
    public class EnumDescriptionConverter : MarkupExtension, IValueConverter
    {
        private static EnumDescriptionConverter _converter;

        public static EnumDescriptionConverter Converter
        {
            get { return _converter ?? (_converter = new EnumDescriptionConverter()); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        /// <summary>
        /// Fallback order: with no DescriptionAttribute, the member name is returned. Otherwise the
        /// first attribute's text is the lookup key, and a blank translation falls back to that raw
        /// text.
        /// </summary>
        public static string GetEnumDescription(System.Enum enumValue)
        {
            if (!ResourceManagerHelper.IsInitialized)
            {
                throw new InvalidOperationException(
                    $"The {nameof(ResourceManagerHelper)} must be initialized before initializing the {nameof(EnumDescriptionConverter)}.");
            }

            // Finds the attribute on the field whose name equals the value's ToString text, so the
            // value needs to be a single named member.
            var attributes = enumValue.GetType()
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().ToList();

            if (attributes.Count == 0)
                return enumValue.ToString();

            var description = attributes[0].Description;
            var descriptionTranslated = ResourceManagerHelper.FindStringInResourceManagers(description, enumValue);

            return string.IsNullOrWhiteSpace(descriptionTranslated) ? description : descriptionTranslated;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is System.Enum item)
                return GetEnumDescription(item);

            // A sequence yields a List of descriptions. Items that are not enums are dropped by
            // OfType.
            if (value is IEnumerable enumerable)
                return enumerable.OfType<System.Enum>().Select(GetEnumDescription).ToList();

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string description))
                return null;

            // Empty or whitespace text maps to null rather than to a member.
            if (string.IsNullOrWhiteSpace(description))
                return null;

            // Nullable enum targets such as Color? are searched through their underlying enum
            // type.
            var nullableType = Nullable.GetUnderlyingType(targetType);
            if (nullableType != null)
                targetType = nullableType;

            // Linear search comparing each member's description with the text exactly (ordinal,
            // case-sensitive). When two members share a description, the first in GetValues order
            // wins.
            var match = System.Enum.GetValues(targetType)
                .OfType<System.Enum>()
                .Select(e => new {e, desc = GetEnumDescription(e)})
                .FirstOrDefault(vd => description == vd.desc);

            // Text that matches no description throws, rather than leaving the source unchanged.
            if (match == null)
                throw new ArgumentException("Unable to match string to Enum description");

            return match.e;
        }
    }
}
