/*
 * Single Bezier handle identifiers, valued zero for Start through three for End.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Curves
{
    public enum BezierHandleProperty
    {
        Start,
        StartHandle,
        EndHandle,
        End,
    }
}
