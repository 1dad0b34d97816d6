/*
 * Bezier group handle identifiers in declared order, Start at zero through End at five.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    public enum BezierGroupHandleProperty
    {
        Start,
        StartHandle,
        ControlPoint,
        CurvePoint,
        EndHandle,
        End,
    }
}
