/*
 * Turns a Type into display text for binding: its full name with every ".Themes.AssetResourceKeys"
 * removed, so A.B.Themes.AssetResourceKeys shows as A.B. As a markup extension it returns one
 * shared, lazily created instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    public class FriendlyContainerTypeConverter : MarkupExtension, IValueConverter
    {
        private static FriendlyContainerTypeConverter _converter;

        public FriendlyContainerTypeConverter() { }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new FriendlyContainerTypeConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var t = value as Type;
            // Any non-Type value, including null, yields this fixed message instead of throwing.
            if (t == null)
                return "Should be a type.";
            return t.FullName.Replace(".Themes.AssetResourceKeys", "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
