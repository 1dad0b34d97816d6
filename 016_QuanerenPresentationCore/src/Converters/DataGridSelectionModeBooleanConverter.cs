/*
 * Maps a boolean view-model flag to a DataGrid selection mode and back: true selects Extended,
 * anything else Single.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Converters
{
    //NOTE: This namespace is used for classes which include custom converter(s) aka IValueConverter(s)
    public class DataGridSelectionModeBooleanConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned for every XAML use.
        /// </summary>
        private static DataGridSelectionModeBooleanConverter _default;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _default ?? (_default = new DataGridSelectionModeBooleanConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null counts as false. A non-null value must be a bool, or the cast throws.
            return value != null && (bool)value
                ? DataGridSelectionMode.Extended
                : DataGridSelectionMode.Single;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Extended maps back to true. Single and every other mode give false.
            return value != null
                   && (DataGridSelectionMode)value == DataGridSelectionMode.Extended;
        }
    }
}
