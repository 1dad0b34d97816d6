/*
 * Converts a grid density level into its localized label and back, and can be used directly in
 * XAML as a markup extension. ProvideValue returns a single instance kept in a static field.
 * Levels 1, 2 and 3 map to Low, Medium and High; any other value falls back to Medium, and any
 * unrecognised text falls back to 2.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.PatternEditing;

[ValueConversion(typeof(int), typeof(string))]
public class GridDensityFormatConverter : MarkupExtension, IValueConverter
{
    private static GridDensityFormatConverter _converter;

    public GridDensityFormatConverter()
    {
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // The shared converter is created on first use and reused by every later XAML reference.
        return _converter ?? (_converter = new GridDensityFormatConverter());
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        switch (value)
        {
            case int i:
                // An out-of-range level is shown as Medium; for example, 5 displays as Medium and
                // converts back as 2.
                switch (i)
                {
                    case 1:
                        return Resources.Low;
                    case 2:
                        return Resources.Medium;
                    case 3:
                        return Resources.High;
                    default:
                        return Resources.Medium;
                }
            default:
                return Resources.Medium;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string s = value as string;
        if (string.IsNullOrWhiteSpace(s))
            return 2;
        // Text is matched exactly against the current localized resource strings, so a label from
        // another culture falls through to 2.
        if (s == Resources.Low)
            return 1;
        if (s == Resources.Medium)
            return 2;
        if (s == Resources.High)
            return 3;
        return 2;
    }
}
