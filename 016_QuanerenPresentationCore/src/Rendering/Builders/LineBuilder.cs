/*
 * Builds Direct2D geometries for straight segments, either as standalone path geometries or by
 * appending to a sink that another builder already has open. The Point2d, Line2d and LineEntity
 * overloads convert their endpoints to Vector2 and all funnel into the Vector2 overload, which is
 * the only one that applies a rotation. It also supplies level-of-detail alternates for notches,
 * whose threshold shrinks as the notch gets longer.
 */
namespace Quaneren.Presentation.Core.Rendering.Builders
{
    using System.Collections.Generic;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Geometry;
    using Quaneren.Presentation.Core.Rendering.Elements;
    using Extensions;
    using SharpDX;
    using SharpDX.Direct2D1;
    using Geometry = SharpDX.Direct2D1.Geometry;
    using System;

    public static class LineBuilder
    {
        public static readonly float NotchAlternateElementLevel0 = 1;

        /// <summary>
        /// Appends only the segment to B, so the caller must already have begun a figure whose
        /// current point is the line's start; any entity that is not a LineEntity is ignored.
        /// </summary>
        public static void Add(GeometrySink sink, Entity entity)
        {
            if (!(entity is LineEntity line)) return;
            sink.AddLine(line.B.ToVector2());
        }

        public static Geometry Make(Vector2 a, Vector2 b, float rotation = 0)
        {
            PathGeometry p = new PathGeometry(ResourceManager.Direct2DFactory);
            using (GeometrySink sink = p.Open())
            {
                sink.SetFillMode(FillMode.Winding);
                sink.BeginFigure(a, FigureBegin.Filled);
                sink.AddLine(b);
                sink.EndFigure(FigureEnd.Open);
                sink.Close();
            }

            // A rotation whose magnitude is below float.Epsilon returns the path unwrapped;
            // otherwise the path is turned about the segment's midpoint, e.g. a=(0,0), b=(4,2)
            // pivots on (2,1).
            return Math.Abs(rotation) < float.Epsilon ? p : new TransformedGeometry(ResourceManager.Direct2DFactory, p, Matrix3x2.Rotation(rotation,(a+b)*0.5f));;
        }

        public static Geometry Make(Point2d a, Point2d b, float rotation = 0)
        {
            return Make(a.ToVector2(), b.ToVector2(), rotation);
        }

        public static Geometry Make(Line2d line)
        {
            return Make(line.A.ToVector2(), line.B.ToVector2(), 0);
        }

        public static Geometry Make(LineEntity entity)
        {
            Vector2 end = entity.A.ToVector2();
            Vector2 start = entity.B.ToVector2();

            return Make(end, start, 0);
        }

        public static IEnumerable<AlternateElement> BuildAlternateElements(LineEntity entity, Matrix3x2 transform)
        {
            yield break;
        }

        public static AlternateElements BuildAlternateElementsForNotch(NotchPrimitive primitive)
        {
            // The threshold is 1 divided by the arc length, so a notch of length 4 gives 0.25; a
            // zero length gives float infinity rather than an exception.
            float s = NotchAlternateElementLevel0 / (float) primitive.GetArcLength();
            AlternateElement level0 = new AlternateElement(new BypassElement(), s, LogicComparison.LessThanOrEqual);

            return new AlternateElements(new[] { level0 });
        }

        public static AlternateElements BuildAlternateElementsForNotch(float entityLength)
        {
            float s = NotchAlternateElementLevel0 / entityLength;
            AlternateElement level0 = new AlternateElement(new BypassElement(), s, LogicComparison.LessThanOrEqual);

            return new AlternateElements(new[] { level0 });
        }
    }
}
