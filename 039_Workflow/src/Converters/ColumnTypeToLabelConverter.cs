/*
 * Maps a ColumnType value to a localized label naming a single column, and is used from XAML
 * through one shared instance created on first use. A null value throws ArgumentNullException. A
 * value with no case, NotAssigned included, throws ArgumentOutOfRangeException. Converting back is
 * not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Workflow.Data.Configuration;
using Resources = Workflow.Properties.Resources;

namespace Workflow.Converters
{
    using Resources = global::Workflow.Properties.Resources;

    public class ColumnTypeToLabelConverter : MarkupExtension, IValueConverter
    {
        private static ColumnTypeToLabelConverter _default;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _default ?? (_default = new ColumnTypeToLabelConverter());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The value is unboxed straight to ColumnType, so the binding has to supply the enum
            // itself and not its name as a string.
            switch ((ColumnType)value)
            {
                case ColumnType.ProductIdColumn:
                    return Resources.ProductID;

                case ColumnType.RequiredProductPropertyColumn:
                    return Resources.RequiredProductProperty;

                case ColumnType.OptionalProductBinColumn:
                    return Resources.BinId;

                case ColumnType.MaterialIdColumn:
                    return Resources.MaterialId;

                case ColumnType.PatternRotationalParameterColumn:
                    return Resources.RotationProperty;

                case ColumnType.TemplatesLengthVariableColumn:
                    return Resources.TemplatesLengthVariable;

                case ColumnType.TemplatesAngleVariableColumn:
                    return Resources.TemplatesAngleVariable;

                case ColumnType.TemplatesStringVariableColumn:
                    return Resources.TemplatesTextVariable;

                case ColumnType.TextReplacementColumn:
                    return Resources.TextReplacement;

                // NotAssigned lands here as well, because it has no case of its own, so a binding
                // must not pass NotAssigned to this converter.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
