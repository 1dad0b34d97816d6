/*
 * Defines fixed integer priorities for a polyline's start, ordinary and end points.
 */
namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    public static class PolyGeometryPointPriority
    {
        public static readonly int Start = 1;
        public static readonly int Point = 0;
        public static readonly int End = 2;
    }
}
