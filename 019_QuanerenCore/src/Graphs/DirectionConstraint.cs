/*
 * Winding constraint: None is 0, Clockwise is 1 and CounterClockwise is 2.
 */
namespace Quaneren.Core.Graphs
{
    public enum DirectionConstraint
    {
        None,
        Clockwise,
        CounterClockwise
    }
}
