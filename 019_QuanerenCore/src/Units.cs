/*
 * Converts lengths, areas and angles between user-facing units and native units: inches for length
 * and radians for angle. Units holds one shared converter per unit and looks them up by enum, and
 * each converter switches on its own unit in ToNative and FromNative. AreaConverter applies its
 * unit's length converter twice to square the factor. Unknown enum values break into an attached
 * debugger and then throw.
 */
using System;
using System.Diagnostics;
using Quaneren.Core.Properties;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core
{
    public static class Units
    {
        /// <summary>
        /// GetUnits and GetAreaUnits hand out these shared instances rather than creating new ones.
        /// </summary>
        public static readonly LengthConverter Inches = new LengthConverter(LengthUnits.Inches);
        public static readonly LengthConverter Feet = new LengthConverter(LengthUnits.Feet);
        public static readonly LengthConverter Yards = new LengthConverter(LengthUnits.Yards);
        public static readonly LengthConverter Millimeters = new LengthConverter(LengthUnits.Millimeters);
        public static readonly LengthConverter Centimeters = new LengthConverter(LengthUnits.Centimeters);
        public static readonly LengthConverter Meters = new LengthConverter(LengthUnits.Meters);

        /// <summary>
        /// Static fields initialize in textual order and each AreaConverter constructor calls
        /// GetUnits, so the length converters above must be declared first or _converter would be
        /// captured as null.
        /// </summary>
        public static readonly AreaConverter SquareInches = new AreaConverter(LengthUnits.Inches);
        public static readonly AreaConverter SquareFeet = new AreaConverter(LengthUnits.Feet);
        public static readonly AreaConverter SquareYards = new AreaConverter(LengthUnits.Yards);
        public static readonly AreaConverter SquareMillimeters = new AreaConverter(LengthUnits.Millimeters);
        public static readonly AreaConverter SquareCentimeters = new AreaConverter(LengthUnits.Centimeters);
        public static readonly AreaConverter SquareMeters = new AreaConverter(LengthUnits.Meters);

        public static readonly AngleConverter Degrees = new AngleConverter(AngleUnits.Degrees);
        public static readonly AngleConverter Radians = new AngleConverter(AngleUnits.Radians);

        public static LengthConverter GetUnits(LengthUnits type)
        {
            switch (type)
            {
                case LengthUnits.Inches:
                    return Inches;
                case LengthUnits.Feet:
                    return Feet;
                case LengthUnits.Yards:
                    return Yards;
                case LengthUnits.Millimeters:
                    return Millimeters;
                case LengthUnits.Centimeters:
                    return Centimeters;
                case LengthUnits.Meters:
                    return Meters;
                default:
                    Debugger.Break();
                    throw new NotSupportedException(Resources.LengthUnitTypeIsNotSupportedException);
            }
        }

        /// <summary>
        /// The argument is the length unit whose square is wanted, so Feet gives SquareFeet.
        /// </summary>
        public static AreaConverter GetAreaUnits(LengthUnits type)
        {
            switch (type)
            {
                case LengthUnits.Inches:
                    return SquareInches;
                case LengthUnits.Feet:
                    return SquareFeet;
                case LengthUnits.Yards:
                    return SquareYards;
                case LengthUnits.Millimeters:
                    return SquareMillimeters;
                case LengthUnits.Centimeters:
                    return SquareCentimeters;
                case LengthUnits.Meters:
                    return SquareMeters;
                default:
                    Debugger.Break();
                    throw new NotSupportedException(Resources.LengthUnitTypeIsNotSupportedException);
            }
        }

        public static AngleConverter GetUnits(AngleUnits type)
        {
            switch (type)
            {
                case AngleUnits.Radians:
                    return Radians;
                case AngleUnits.Degrees:
                    return Degrees;
                default:
                    Debugger.Break();
                    throw new NotSupportedException(Resources.AngleUnitTypeIsNotSupportedException);
            }
        }

        /// <summary>
        ///     Returns true if this is an imperial (english) unit of measure.
        /// </summary>
        public static bool IsImperial(this LengthUnits units)
        {
            switch (units)
            {
                case LengthUnits.Inches:
                case LengthUnits.Feet:
                case LengthUnits.Yards:
                    return true;

                case LengthUnits.Millimeters:
                case LengthUnits.Centimeters:
                case LengthUnits.Meters:
                    return false;
            }

            throw new ArgumentOutOfRangeException(nameof(units), units, null);
        }
    }

    public sealed class AngleConverter
    {
        public AngleConverter(AngleUnits units)
        {
            Units = units;
        }

        public AngleUnits Units { get; }

        public double ToNative(double d)
        {
            switch (Units)
            {
                case AngleUnits.Radians:
                    return d;
                case AngleUnits.Degrees:
                    // Degrees become radians: 180 gives π.
                    return d*Math.PI/180.0;
                default:
                    Debugger.Break();
                    throw new InvalidOperationException($@"The angle unit: ""{Units}"" is not valid.");
            }
        }

        public double FromNative(double d)
        {
            switch (Units)
            {
                case AngleUnits.Radians:
                    return d;
                case AngleUnits.Degrees:
                    // Radians become degrees: π gives 180.
                    return d/Math.PI*180.0;
                default:
                    Debugger.Break();
                    throw new InvalidOperationException($@"The angle unit: ""{Units}"" is not valid.");
            }
        }
    }

    public sealed class LengthConverter
    {
        public LengthConverter(LengthUnits units)
        {
            Units = units;
        }

        public LengthUnits Units { get; }

        /// <summary>
        /// Multiplies by inches per unit: 2 feet give 24 and 1 yard gives 36.
        /// </summary>
        public double ToNative(double d)
        {
            switch (Units)
            {
                case LengthUnits.Inches:
                    return d;
                case LengthUnits.Feet:
                    return d*12.0;
                case LengthUnits.Yards:
                    return d*36.0;
                case LengthUnits.Millimeters:
                    return d*0.03937007874015748;
                case LengthUnits.Centimeters:
                    return d*0.39370078740157477;
                case LengthUnits.Meters:
                    return d*39.370078740157474;
                default:
                    Debugger.Break();
                    throw new InvalidOperationException($@"The length unit: ""{Units}"" is not valid.");
            }
        }

        /// <summary>
        /// Divides by the factors ToNative multiplies by, so the two invert each other up to
        /// floating-point rounding: 24 gives 2 feet.
        /// </summary>
        public double FromNative(double d)
        {
            switch (Units)
            {
                case LengthUnits.Inches:
                    return d;
                case LengthUnits.Feet:
                    return d/12.0;
                case LengthUnits.Yards:
                    return d/36.0;
                case LengthUnits.Millimeters:
                    return d/0.03937007874015748;
                case LengthUnits.Centimeters:
                    return d/0.39370078740157477;
                case LengthUnits.Meters:
                    return d/39.370078740157474;
                default:
                    Debugger.Break();
                    throw new InvalidOperationException($@"The length unit: ""{Units}"" is not valid.");
            }
        }
    }

    public sealed class AreaConverter
    {
        /// <summary>
        /// The shared LengthConverter for the same unit, taken from Units.GetUnits.
        /// </summary>
        private readonly LengthConverter _converter;

        public AreaConverter(LengthUnits units)
        {
            Units = units;
            _converter = Core.Units.GetUnits(units);
        }

        public LengthUnits Units { get; }

        public double ToNative(double d)
        {
            // 1 square foot becomes 12 and then 144 square inches.
            return _converter.ToNative(_converter.ToNative(d)); //Convert length unit twice for area.
        }

        public double FromNative(double d)
        {
            // 144 square inches become 12 and then 1 square foot.
            return _converter.FromNative(_converter.FromNative(d)); //Convert length unit twice for area.
        }
    }
}
