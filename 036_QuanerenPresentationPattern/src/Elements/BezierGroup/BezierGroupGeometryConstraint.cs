/*
 * Declares fixed integer priorities for the parts of a Bezier group's geometry points, and a
 * mutation source that carries the edited entity with one point index and two handle indices. The
 * geometry editor uses End as an offset from the end of the control-point list.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public static class BezierGroupGeometryPointPriority
    {
        public static readonly int Start = 0;

        public static readonly int StartHandle = 1;

        public static readonly int CurveHandle = 3;

        public static readonly int CurvePoint = 2;

        public static readonly int EndHandle = 5;

        public static readonly int End = 4;
    }

    public class BezierGroupGeometryPointMutationSource : GeometryPointMutationSource
    {
        /// <summary>
        /// Indices default to -1 when not supplied; a null entity throws.
        /// </summary>
        public BezierGroupGeometryPointMutationSource(BezierGroupEntity entity, int pointIndex = -1,
            int handleIndex1 = -1, int handleIndex2 = -1)
        {
            Entity = entity ?? throw new System.ArgumentNullException(nameof(entity));
            PointIndex = pointIndex;
            HandleIndex1 = handleIndex1;
            HandleIndex2 = handleIndex2;
        }

        public BezierGroupEntity Entity { get; }

        public int PointIndex { get; }

        public int HandleIndex1 { get; }

        public int HandleIndex2 { get; }
    }
}
