/*
 * Fixed priority values for spline geometry points: start 1, end 2, any other point 0.
 */
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    public static class SplineGeometryPointPriority
    {
        public static readonly int Start = 1;
        public static readonly int Point = 0;
        public static readonly int End = 2;
    }
}
