/*
 * Nest length adaptation modes, from Disabled (0) to ForeverAndDynamic (3).
 */
namespace Quaneren.Core.Nesting
{
    public enum NestLengthAdaptation
    {
        Disabled,
        Once,
        Forever,
        ForeverAndDynamic
    }
}
