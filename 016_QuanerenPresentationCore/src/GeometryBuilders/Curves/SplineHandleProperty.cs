/*
 * Spline handle identifiers; Point lies between Start and End in value order.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    public enum SplineHandleProperty
    {
        Start,
        Point,
        End,
    }
}
