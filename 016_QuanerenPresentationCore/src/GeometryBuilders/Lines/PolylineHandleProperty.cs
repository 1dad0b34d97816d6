/*
 * Polyline handle identifiers Start, Point and End, valued zero to two.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Lines
{
    public enum PolylineHandleProperty
    {
        Start,
        Point,
        End,
    }
}
