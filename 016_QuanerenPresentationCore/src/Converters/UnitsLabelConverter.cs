/*
 * Converts LengthUnits or AngleUnits values to their display labels through UnitsLabels, and
 * parses a label back to the units enum that the binding target expects. In Convert, strings pass
 * through unchanged, and null gives null in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Converters
{
	public class UnitsLabelConverter : MarkupExtension, IValueConverter
	{
		private static UnitsLabelConverter _converter;

		public UnitsLabelConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new UnitsLabelConverter());
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}

			switch (value)
			{
				case LengthUnits lengthUnits:
					return UnitsLabels.UnitsLabelFromUnits(lengthUnits);
				case AngleUnits angleUnits:
					return UnitsLabels.UnitsLabelFromUnits(angleUnits);
				case string stringValue:
					return stringValue;
				default:
					// Any other value type throws, so bindings must supply one of the cases above.
					throw new ArgumentOutOfRangeException(string.Format("Value type {0} not supported.", value.GetType()));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(!(value is string stringValue) || string.IsNullOrWhiteSpace(stringValue))
			{
				return null;
			}

			// Unwrapping Nullable lets a LengthUnits? or AngleUnits? target match the type checks
			// below.
			var underlyingType = Nullable.GetUnderlyingType(targetType);
			if (underlyingType != null)
			{
				targetType = underlyingType;
			}

			if (targetType == typeof(LengthUnits))
			{
				return UnitsLabels.LengthUnitsFromUnitsLabel(stringValue);
			}

			if (targetType == typeof(AngleUnits))
			{
				return UnitsLabels.AngleUnitsFromUnitsLabel(stringValue);
			}

			// Blank text returns null earlier, but non-blank text for any other target type
			// reaches this throw.
			throw new ArgumentException("Unable to match string " + stringValue + " with target type " + targetType.Name + " to length unit.");
		}
	}
}
