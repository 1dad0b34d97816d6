/*
 * Produces tooltip text for LengthUnits or AngleUnits values through UnitsLabels, and works in one
 * direction only.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Converters
{
	public class UnitsToolTipConverter : MarkupExtension, IValueConverter
	{
		private static UnitsToolTipConverter _converter;

		public UnitsToolTipConverter() { }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _converter ?? (_converter = new UnitsToolTipConverter());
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
					return UnitsLabels.LengthUnitsTooltipFromUnits(lengthUnits);
				case AngleUnits angleUnits:
					return UnitsLabels.AngleUnitsTooltipFromUnits(angleUnits);
				case string stringValue:
					// A string is treated as a length-units label: it is parsed to LengthUnits,
					// and the tooltip for that value is returned.
					return UnitsLabels.LengthUnitsTooltipFromUnits(UnitsLabels.LengthUnitsFromUnitsLabel(stringValue));
				default:
					// Other value types throw, just as null returns null above.
					throw new ArgumentOutOfRangeException(string.Format("Value type {0} not supported.", value.GetType()));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Pauses in an attached debugger before the NotSupportedException is thrown.
			Debugger.Break();

			throw new NotSupportedException();
		}
	}
}
