/*
 * Maps a column-type name, passed in as a string, to a localized category label for WPF bindings.
 * As a markup extension it gives XAML one shared instance, created on first use. Convert returns
 * null for any value that is not a string. Otherwise it parses the text as a ColumnType member
 * name and looks the label up in a static table, and text that does not parse throws. Converting
 * back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Markup;
using Workflow.Data.Configuration;
using Resources = Workflow.Properties.Resources;

namespace Workflow.Converters
{
    using Resources = global::Workflow.Properties.Resources;

    public class ColumnTypeToCategoryLabelConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Holds one label for each ColumnType member listed, including NotAssigned. Enum.TryParse
        /// also accepts numeric text, so a string such as "99" parses into a value with no entry
        /// here, and the indexer then throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<ColumnType, string> _columnTypeDescriptions = new Dictionary<ColumnType, string>
        {
            { ColumnType.NotAssigned, Resources.NotAssignedLabel },
            { ColumnType.ProductIdColumn, Resources.ProductID },
            { ColumnType.RequiredProductPropertyColumn, Resources.RequiedProductProperties },
            { ColumnType.OptionalProductBinColumn, Resources.ProductBinProperty },
            { ColumnType.MaterialIdColumn, Resources.MaterialId },
            { ColumnType.PatternRotationalParameterColumn, Resources.PatternRotationProperties },
            { ColumnType.TextReplacementColumn, Resources.TextReplacementProperties },
            { ColumnType.TemplatesLengthVariableColumn, Resources.TemplatesLengthVariables },
            { ColumnType.TemplatesAngleVariableColumn, Resources.TemplatesAngleVariables },
            { ColumnType.TemplatesStringVariableColumn, Resources.TemplatesTextVariables },
        };

        private static ColumnTypeToCategoryLabelConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The first ProvideValue call creates the instance and stores it, and every later call
            // returns that same stored instance.
            return _converter ?? (_converter = new ColumnTypeToCategoryLabelConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is string))
            {
                return null;
            }

            var valueString = (string)value;

            // The parse is case-sensitive, so "productidcolumn" fails and reaches the
            // InvalidOperationException below.
            if (Enum.TryParse(valueString, out ColumnType columnType))
            {
                return _columnTypeDescriptions[columnType];
            }

            throw new InvalidOperationException("Unable to parse \"" + valueString + "\" into a column type.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
