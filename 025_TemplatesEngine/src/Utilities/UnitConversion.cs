/*
 * Gives the direction of a unit conversion: into or out of native units.
 */
namespace Templates.Engine.Utilities
{
    public enum UnitConversion
    {
        ToNative,
        FromNative
    }
}
