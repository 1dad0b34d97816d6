/*
 * Converts continuous entities into Bezier group entities, with static helpers that build Bezier
 * geometry from lines, arcs, circles, ellipses and rectangles. Arcs are split into equal panels of
 * at most a quarter turn. Full circles use a fixed table of control points. Either set is then
 * moved onto the real arc by a translate, scale, rotate and translate transform. Circles and
 * ellipses are built as full arcs through BezierFromArc, and ellipses are then mapped by their
 * unit-circle transform. Rectangles are wrapped in an ellipse that touches their corners. Splines
 * reuse their Bezier control points, and other curves and polylines are first interpolated into a
 * spline. The first matching entity type wins, so specific types are checked before CurveEntity
 * and ContinuousEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
namespace Quaneren.Core.Entities
{
    /// <summary>
    /// Converts continuous entities to <see cref="BezierGroupEntity"/>s. <see cref="BezierEntity"/>s,
    /// <see cref="BezierGroupEntity"/>s and polylines with fewer than four points are not converted.
    /// </summary>
    public class EntityToBezierConverter : EntityConverter
    {
        /// <summary>
        /// Builds one cubic whose control points sit at the quarter and three-quarter points of the
        /// line. For example, A=(0,0) and B=(4,0) give (0,0),(1,0),(3,0),(4,0).
        /// </summary>
        public static Bezier2d BezierFromLine(Line2d ln)
        {
            Point2d center = ln.Center();
            return new Bezier2d(new[] { ln.A, ln.A.Center(center), center.Center(ln.B), ln.B });
        }

        public static BezierGroup2d BezierFromArc(Arc2d arc)
        {
            Poly2d controlPoints = new Poly2d();
            // A sweep within 1e-6 of a full turn uses the fixed 13-point table, which holds four
            // cubic segments. Its order depends on direction.
            if (Math.Abs(Math.Abs(arc.SweepAngle) - 2.0 * Math.PI) < 0.000001)
            {
                if (arc.Direction == CircularDirection.Counterclockwise)
                {
                    controlPoints = new Poly2d(new[] {
                        new Point2d(0.7071067812, -0.7071067812), new Point2d(1.0976310729, -0.3165824894), new Point2d(1.0976310729,  0.3165824894),
                        new Point2d(0.7071067812,  0.7071067812), new Point2d(0.3165824894,  1.0976310729), new Point2d(-0.3165824894,  1.0976310729),
                        new Point2d(-0.7071067812,  0.7071067812), new Point2d(-1.0976310729,  0.3165824894), new Point2d(-1.0976310729, -0.3165824894),
                        new Point2d(-0.7071067812, -0.7071067812), new Point2d(-0.3165824894, -1.0976310729), new Point2d(0.3165824894, -1.0976310729),
                        new Point2d(0.7071067812, -0.7071067812)
                    });
                }
                else
                {
                    controlPoints = new Poly2d(new[] {
                        new Point2d(0.7071067812, 0.7071067812), new Point2d(1.0976310729, 0.3165824894), new Point2d(1.0976310729, -0.3165824894),
                        new Point2d(0.7071067812, -0.7071067812), new Point2d(0.3165824894, -1.0976310729), new Point2d(-0.3165824894, -1.0976310729),
                        new Point2d(-0.7071067812, -0.7071067812), new Point2d(-1.0976310729, -0.3165824894), new Point2d(-1.0976310729, 0.3165824894),
                        new Point2d(-0.7071067812, 0.7071067812), new Point2d(-0.3165824894, 1.0976310729), new Point2d(0.3165824894, 1.0976310729),
                        new Point2d(0.7071067812, 0.7071067812)
                    });
                }
            }
            else
            {
                // Each panel spans at most a quarter turn. For example, a sweep of π gives 2
                // panels with panelAngle -π/2.
                int numPanels = (int)Math.Ceiling(Math.Abs(arc.SweepAngle) / (Math.PI / 2.0));
                double panelAngle = -arc.SweepAngle / numPanels;
                Point2d start = new Point2d(Math.Cos(panelAngle / 2.0), Math.Sin(panelAngle / 2.0));
                // Interior control points of one panel, built symmetric about the x axis. For
                // panelAngle -π/2, start is about (0.7071,-0.7071), second about (1.0976,-0.3166)
                // and third about (1.0976,0.3166).
                Point2d second = new Point2d((4 - start.X) / 3.0, ((1 - start.X) * (3 - start.X)) / (3 * start.Y));
                Point2d third = new Point2d(second.X, -second.Y);

                Poly2d panel = new Poly2d(new[] { start, second, third });
                // Each pass appends the panel's three points and rotates the panel by -panelAngle
                // for the next one. The final added point closes the last cubic, giving
                // numPanels*3+1 points.
                for (int i = 0; i < numPanels; i++)
                {
                    controlPoints.Append(panel);
                    panel.Rotate(-panelAngle);
                }
                // wrap around to get enough control points
                controlPoints.Add(panel[0]);
            }

            // The arc's start-minus-end vector and the control set's start-minus-end vector fix
            // the rotation angle that lines the control points up with the arc.
            Point2d unitStart = arc.Start - arc.End;
            Point2d controlStart = controlPoints.Start - controlPoints.End;
            Transform2d t = new Transform2d();
            t.Translate(-controlPoints.Start);
            t.Scale(arc.Radius);
            // The chord rotation is used unless this is a full circle whose ends coincide within
            // 0.011. In that case both difference vectors are near zero and have no usable angle.
            if (Math.Abs(Math.Abs(arc.SweepAngle) - 2.0 * Math.PI) >= 0.000001 || !unitStart.IsWithinCircle(Point2d.Zero, 0.011))
            {
                t.Rotate(unitStart.Angle - controlStart.Angle);
            }
            else
            {
                // in case of whole circle, pick a control point on the arc's line. rotate points based on that point.
                controlStart = controlPoints[6] - controlPoints.End;
                // For a full circle, the table point at index 6 is paired with the vector from the
                // arc start to its center to set the rotation.
                unitStart = arc.Center - arc.Start;
                t.Rotate(unitStart.Angle - controlStart.Angle);
            }
            // Steps are added in order: move the control start to the origin, scale by the radius,
            // rotate, then move onto the arc start.
            t.Translate(arc.Start);
            
            return new BezierGroup2d(t.Transform(controlPoints));
        }

        public static BezierGroup2d BezierFromCircle(Circle2d circle)
        {
            // A sweep of ±2π, signed by direction, makes BezierFromArc take its full-circle branch
            // starting at the circle's start angle.
            Arc2d arc = new Arc2d(circle.Center, circle.Radius, (circle.Start - circle.Center).Angle, 
                circle.Direction == CircularDirection.Counterclockwise ? (2.0 * Math.PI) : (-2.0 * Math.PI));
            return BezierFromArc(arc);
        }

        public static BezierGroup2d BezierFromEllipse(Ellipse2d ellipse)
        {
            // A unit circle at the origin starting at angle 0 is converted, and then the ellipse's
            // unit-circle transform stretches, rotates and places it.
            var unitCirc = new Arc2d(Point2d.Zero, 1.0, 0.0, ellipse.Direction == CircularDirection.Counterclockwise ?
                                          (2.0 * Math.PI) : (-2.0 * Math.PI));
            BezierGroup2d results = BezierFromArc(unitCirc);
            ITransform2d t = ellipse.FromUnitCircleTransform;
            return results.Transform(t).Result as BezierGroup2d;
        }

        public static BezierGroup2d BezierFromRectangle(RectangleEntity rectangle)
        {
            Point2d center = (rectangle.A + rectangle.B) / 2.0;
            double halfWidth = (double)rectangle.Width / 2.0;
            double halfHeight = (double)rectangle.Height / 2.0;
            // Find the radius of an ellipse such that if you inscribe a rectangle (of dimesions W x H) 
            // inside it, then the rectangle just exactly touches the ellipse.
            double outerWidthRadius = Math.Sqrt(halfWidth * (halfWidth + halfHeight));
            // These radii put the rectangle corners exactly on the ellipse, because
            // hw²/(hw(hw+hh)) + hh²/(hh(hw+hh)) = 1. For example, a 6×2 rectangle gives radii √12
            // ≈ 3.46 and 2.
            double outerHeightRadius = Math.Sqrt(halfHeight * (halfWidth + halfHeight));

            // Use an ellipse conversion to perfectly contain the original rectangle's geoemetry.
            return BezierFromEllipse(new Ellipse2d(center, outerWidthRadius, outerHeightRadius, rectangle.Rotation, rectangle.Direction));
        }

        /// <summary>
        /// Find Bezier based on given entity and return it.
        /// </summary>
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            // Each branch yields one Bezier group entity that keeps layers, seam, dynamic
            // entities, extension styles, order and the perimeter flag, and passes null for the
            // two following arguments.
            if (ent is LineEntity line)
            {
                yield return new BezierGroupEntity(line.Layer, line.SecondaryLayers, BezierFromLine(line.Geometry), line.Seam,
                           line.DynamicEntities, line.ExtensionStyles, line.Order, null, null, line.ExcludeFromPerimeter);
                yield break;
            }
            else if (ent is ArcEntity arc)
            {
                yield return new BezierGroupEntity(arc.Layer, arc.SecondaryLayers, BezierFromArc(arc.Geometry), arc.Seam,
                           arc.DynamicEntities, arc.ExtensionStyles, arc.Order, null, null, arc.ExcludeFromPerimeter);
                yield break;
            }
            else if (ent is CircleEntity circle)
            {
                // Don't copy over FiducialLayer over for circles, it doesn't always translate.
                yield return new BezierGroupEntity(circle.Layer, circle.SecondaryLayers.Where(l => !(l is FiducialLayer)).ToList().AsReadOnly(), BezierFromCircle(circle.Geometry), circle.Seam,
                           circle.DynamicEntities, circle.ExtensionStyles, circle.Order, null, null, circle.ExcludeFromPerimeter);
                yield break;
            }
            else if (ent is EllipseEntity elly)
            {
                yield return new BezierGroupEntity(elly.Layer, elly.SecondaryLayers, BezierFromEllipse(elly.Geometry), elly.Seam,
                           elly.DynamicEntities, elly.ExtensionStyles, elly.Order, null, null, elly.ExcludeFromPerimeter);
                yield break;
            }
            else if (ent is RectangleEntity rectangle)
            {
                yield return new BezierGroupEntity(rectangle.Layer, rectangle.SecondaryLayers, BezierFromRectangle(rectangle), rectangle.Seam,
                           rectangle.DynamicEntities, rectangle.ExtensionStyles, rectangle.Order, null, null, rectangle.ExcludeFromPerimeter);
                yield break;
            }
            else if (ent is SplineEntity spEntity)
            {
                var splineGeometry = spEntity.Geometry;
                yield return new BezierGroupEntity(spEntity.Layer, spEntity.SecondaryLayers, splineGeometry.BezierControlPoints,
                    spEntity.Seam, spEntity.DynamicEntities, spEntity.ExtensionStyles, spEntity.Order, null, null, spEntity.ExcludeFromPerimeter);
                yield break;
            }
            else if (ent is CurveEntity c)
            {
                // Curves are interpolated to points and wrapped in an open spline, whose Bezier
                // control points form the group.
                var tempSpline = new Spline2d(c.GetInterpolatedPoly(), false);
                yield return new BezierGroupEntity(c.Layer, c.SecondaryLayers, tempSpline.BezierControlPoints,
                    c.Seam, c.DynamicEntities, c.ExtensionStyles, c.Order, null, null, c.ExcludeFromPerimeter);
                yield break;
            }
            else if (ent is ContinuousEntity simple)
            {
                // Remaining continuous entities go through the same open-spline route, with the
                // spline cast to a Bezier group and copied.
                Poly2d poly = simple.GetInterpolatedPoly();
                // if Polys were more complex then they probably don't convert correctly
                var be = new BezierGroupEntity(ent.Layer, ent.SecondaryLayers, new BezierGroup2d((BezierGroup2d)new Spline2d(poly, false)),
                    simple.Seam, simple.DynamicEntities, simple.ExtensionStyles, simple.Order, null, null, simple.ExcludeFromPerimeter);
                yield return be;

                yield break;
            }
            // Non-continuous entities yield nothing.
            yield break;
        }

        public override bool CanConvert(Entity ent)
        {
            if (!(ent is ContinuousEntity))
            {
                return false;
            }

            // Polylines are judged only by point count, four or more, before the Bezier exclusion
            // is checked.
            if (ent is PolyEntity)
            {
                return (ent as PolyEntity).Geometry.Count >= 4;
            }

            return !(ent is BezierEntity) && !(ent is BezierGroupEntity);
        }
    }
}
