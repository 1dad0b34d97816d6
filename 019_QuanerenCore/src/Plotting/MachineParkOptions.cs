/*
 * Machine park choice: StopWhenFinished, HomeWhenFinished or ParkBeyondNest.
 */
namespace Quaneren.Core.Plotting
{
    public enum MachineParkOptions
    {
        StopWhenFinished,
        HomeWhenFinished,
        ParkBeyondNest
    }
}
