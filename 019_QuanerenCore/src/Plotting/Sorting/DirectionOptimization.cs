/*
 * Direction optimization: EnforceDirection is 0, AllowReversal is 1 and ForceAllowReversal is 2.
 */
namespace Quaneren.Core.Plotting.Sorting
{
    public enum DirectionOptimization
    {
        EnforceDirection,
        AllowReversal,
        ForceAllowReversal
    }
}
