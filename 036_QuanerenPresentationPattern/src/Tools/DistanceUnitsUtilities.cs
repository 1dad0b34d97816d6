using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core.Converters;

namespace Quaneren.Presentation.Pattern.Tools
{
    /// <summary>
    /// Reads and writes the distance texts of the tool panels. A <see cref="DistanceUnits.Native"/> text is a
    /// length in the user's length units, a <see cref="DistanceUnits.Percentage"/> text a percentage of the
    /// element length and a <see cref="DistanceUnits.Fractional"/> text a fraction of it.
    /// </summary>
    public static class DistanceUnitsUtilities
    {
        /// <summary>
        /// Reads a distance text in the given units; a native length comes back in native units, a text that
        /// is no number gives 0.
        /// </summary>
        public static double GetValueBasedOnDistanceUnits(this string value, DistanceUnits units)
        {
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
            {
                return 0;
            }

            if (units == DistanceUnits.Native && LengthUnitsConverter.CurrentConverter != null)
            {
                return LengthUnitsConverter.CurrentConverter.ToNative(number);
            }

            return number;
        }

        /// <summary>
        /// Writes a distance in the given units; a native length is shown in the user's length units.
        /// </summary>
        public static string FormatBasedOnDistanceUnits(this double value, DistanceUnits units)
        {
            return units == DistanceUnits.Native
                ? LengthUnitsConverter.FromNative(LengthUnitsConverter.CurrentConverter, value)
                : value.ToString(LengthUnitsConverter.GetFormat(), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Writes a typed distance text again in the format of its units; a text that is no number stays as
        /// it is.
        /// </summary>
        public static string ReFormatBasedOnDistanceUnits(string value, DistanceUnits units)
        {
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out _))
            {
                return value;
            }

            return FormatBasedOnDistanceUnits(GetValueBasedOnDistanceUnits(value, units), units);
        }

        /// <summary>
        /// Converts a distance text from one units to another through the length of the element, e.g. a
        /// native 20 on an element of length 80 becomes 25 in percentage. Without an element of some length
        /// the number is kept and only written in the new format.
        /// </summary>
        public static string GetReformattedDistance(string value, DistanceUnits oldUnits, DistanceUnits newUnits, ContinuousEntity entity)
        {
            var length = entity?.GetArcLength() ?? 0;
            var oldValue = GetValueBasedOnDistanceUnits(value, oldUnits);

            if (length <= 0 || oldUnits == newUnits)
            {
                return ReFormatBasedOnDistanceUnits(value, newUnits);
            }

            double native;
            switch (oldUnits)
            {
                case DistanceUnits.Percentage:
                    native = oldValue / 100 * length;
                    break;
                case DistanceUnits.Fractional:
                    native = oldValue * length;
                    break;
                default:
                    native = oldValue;
                    break;
            }

            switch (newUnits)
            {
                case DistanceUnits.Percentage:
                    return FormatBasedOnDistanceUnits(native / length * 100, newUnits);
                case DistanceUnits.Fractional:
                    return FormatBasedOnDistanceUnits(native / length, newUnits);
                default:
                    return FormatBasedOnDistanceUnits(native, newUnits);
            }
        }

        /// <summary>
        /// Converts through the length of the first of the elements.
        /// </summary>
        public static string GetReformattedDistance(string value, DistanceUnits oldUnits, DistanceUnits newUnits, IList<ContinuousEntity> entities)
        {
            return GetReformattedDistance(value, oldUnits, newUnits, entities?.FirstOrDefault());
        }
    }
}
