using Quaneren.Core;
using Quaneren.Core.Mathematics;

namespace Templates.Engine.Variables.Expressions
{
    /// <summary>
    /// A formula value together with the length units it was given in, so a unit cast can tell
    /// what it converts from.
    /// </summary>
    internal struct UnitValue
    {
        public UnitValue(double value, LengthUnits originalUnits)
        {
            Value = value;
            OriginalUnits = originalUnits;
        }

        public double Value { get; }

        public LengthUnits OriginalUnits { get; }

        public UnitValue ToDegrees()
        {
            return new UnitValue(Value.ToDegrees(), OriginalUnits);
        }

        public UnitValue ToRadians()
        {
            return new UnitValue(Value.ToRadians(), OriginalUnits);
        }

        public static explicit operator double(UnitValue value)
        {
            return value.Value;
        }
    }
}
