/*
 * Builds Direct2D arc geometry from arc entities, and the alternate elements that go with an arc.
 * Make opens a path figure at the arc's start point and lets the private Add append one arc
 * segment that ends at the arc's end point.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Core.Rendering.Builders
{
    public static class ArcBuilder
    {
        public static void Add(GeometrySink sink, ArcEntity entity)
        {
            Add(sink, entity.Geometry);
        }

        private static void Add(GeometrySink sink, Arc2d arc)
        {
            // An arc whose sweep is at least half a turn either way needs the large arc, because
            // start, end and radius alone match two arcs. A sweep of 3π/2 gives Large and one of
            // π/2 gives Small.
            var arcSize = (arc.SweepAngle >= Math.PI || arc.SweepAngle <= -Math.PI) ? ArcSize.Large : ArcSize.Small;
            // The sink is given the opposite of the arc's own direction, so a clockwise arc is
            // added as counter-clockwise.
            var direction = arc.Direction == CircularDirection.Clockwise ? SweepDirection.CounterClockwise : SweepDirection.Clockwise;
            var r = (float)arc.Radius;

            sink.AddArc(new ArcSegment
            {
                ArcSize = arcSize,
                Point = ((Curve2d)arc).End.ToVector2(),
                RotationAngle = 0,
                Size = new Size2F(r, r),
                SweepDirection = direction
            });
        }

        public static Geometry Make(Arc2d arc)
        {
            var start = ((Curve2d)arc).Start.ToVector2();
            var geometry = new PathGeometry(ResourceManager.Direct2DFactory);

            using (var sink = geometry.Open())
            {
                sink.SetFillMode(FillMode.Winding);
                // An ArcSegment holds only its end point, so the figure must already start at the
                // arc's start before Add runs.
                sink.BeginFigure(start, FigureBegin.Filled);
                Add(sink, arc);
                // The figure is left open, so no chord back to the start is drawn.
                sink.EndFigure(FigureEnd.Open);
                sink.Close();
            }

            return geometry;
        }

        public static Geometry Make(ArcEntity entity)
        {
            return Make(entity.Geometry);
        }

        public static readonly float AlternateElementLevel0 = 1f;

        private static AlternateElement GetAlternateElementLevel0(ArcEntity entity)
        {
            var bypass = new BypassElement();
            // The threshold shrinks as the radius grows: with radius 4 it is 1 / 4 = 0.25.
            var refvalue = AlternateElementLevel0 / (float)entity.Radius;
            return new AlternateElement(bypass, refvalue, LogicComparison.LessThanOrEqual);
        }

        public static IEnumerable<AlternateElement> BuildAlternateElements(ArcEntity entity, Matrix3x2 transform)
        {
            // Exactly one alternate element is produced.
            yield return GetAlternateElementLevel0(entity);
        }
    }
}
