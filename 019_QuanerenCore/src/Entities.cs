/*
 * Converters that turn drawing entities into other kinds: polylines or splines, Bézier curves,
 * arcs, circles and points, and that split out seams and font glyphs. Each class pairs CanConvert,
 * which says which inputs it accepts, with ConvertCore, which lazily yields zero or more new
 * entities. Most converters first sample a ContinuousEntity with GetPoly(0.001) and build the new
 * shape from those points. EntityToCircleConverter reuses EntityToArcConverter.CalcAverageCenter,
 * so changing that center estimate changes both arc and circle fitting.
 */
using System;
using System.Collections.Generic;
using Quaneren.Mathematics;

// ReSharper disable CheckNamespace
namespace Quaneren.Core
// ReSharper restore CheckNamespace
{
    public class EntityToPolylineConverter : EntityConverter
    {
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            // The cast relies on CanConvert having accepted only continuous entities.
            ContinuousEntity cont = ent as ContinuousEntity;
            Poly2d poly = new Poly2d(cont.GetPoly(0.001));
            // Straight sources, or samples too few for a spline, give a polyline; curved sources
            // with four or more samples give an open spline through the samples.
            if (poly.Count < 4 || !(cont is CurvedEntity))
                yield return new PolyEntity(poly);
            else
                yield return new SplineEntity(poly, false);
        }

        public override bool CanConvert(Entity ent)
        {
            // Lines, polylines and splines are rejected because they are already in the target
            // form.
            return ent is ContinuousEntity && !(ent is LineEntity) && !(ent is PolyEntity) && !(ent is SplineEntity);
        }
    }

    public class EntityToBezierConverter : EntityConverter
    {
        /// <summary>
        /// The inner control points lie a quarter and three quarters along the segment, all on the
        /// line, so the cubic traces the segment exactly.
        /// </summary>
        BezierEntity BezierFromLine(Line2d ln)
        {
            Point2d center = ln.Center();

            BezierEntity be = new BezierEntity(new Point2d[] {
                                  ln.A,
                                  center.Center(ln.A),
                                  center.Center(ln.B),
                                  ln.B
                              });

            return be;
        }

        BezierEntity BezierFromArc(Arc2d arc)
        {
            // The sweep is split into pieces of at most a quarter turn: a sweep of 3π/2 gives segs
            // = 3 and angseg = -π/2, and a full turn gives 4.
            var segs = (int)Math.Ceiling(Math.Abs(arc.Sweep) / (Math.PI / 2));
            double angseg = -arc.Sweep / segs;

            Point2d comp = new Point2d(
                Math.Cos(angseg / 2),
                Math.Sin(angseg / 2));

            // One segment on the unit circle, symmetric about the x axis from angle angseg/2 to
            // -angseg/2; its end point is not stored because rotating by -angseg moves p0 onto it.
            // For angseg = -π/2, p0 ≈ (0.707, -0.707), p1 ≈ (1.098, -0.317), p2 ≈ (1.098, 0.317).
            Point2d p0 = comp;
            Point2d p1 = new Point2d((4.0 - comp.X) / 3.0,
                                     ((1.0 - comp.X) * (3.0 - comp.X)) / (3.0 * comp.Y));
            Point2d p2 = new Point2d(p1.X, -p1.Y);

            Poly2d poly = new Poly2d(new Point2d[] { p0, p1, p2 });

            Poly2d npoly = new Poly2d();
            for (var ii = 0; ii < segs; ++ii)
            {
                npoly.Append(poly);
                poly.Rotate(-angseg);
            }
            // Each segment adds three points, and this closing point makes 3·segs + 1 control
            // points.
            npoly.Add(poly[0]);

            // The chord of the arc and the chord of the generated curve are compared so the
            // rotation below can align them.
            Point2d narst = arc.Start - arc.End;
            Point2d ncpst = npoly.Start - npoly.End;
            bool closed = narst.CloseEnough(Point2d.Zero, .01);

            // The curve's start is moved to the origin, scaled to the radius, rotated about that
            // start and then placed on the arc's start.
            Transform2d t = new Transform2d();
            t.Translate(-npoly.Start);
            t.Scale(arc.Radius);
            if (!closed)
                t.Rotate(narst.Angle - ncpst.Angle);
            else
            {
                // A closed arc has a zero-length chord with no direction, so a full turn split
                // into four quarters instead uses npoly[6], half a turn in, to get a direction
                // through the center, matched against start-to-center on the arc.
                ncpst = npoly[6] - npoly.End;
                narst = arc.Center - arc.Start;
                t.Rotate(narst.Angle - ncpst.Angle);
            }
            t.Translate(arc.Start);

            return new BezierEntity(t.Transform(npoly)) { IsClosed = closed };
        }

        BezierEntity BezierFromCircle(Circle2d circle)
        {
            // A full-turn arc starting at the circle's start point, which takes the closed branch
            // of BezierFromArc.
            Arc2d arc = new CenterRadiusStartSweepArc2d(circle.Center, circle.Radius, (circle.Start - circle.Center).Angle, 2 * Math.PI);
            return BezierFromArc(arc);
        }

        BezierEntity BezierFromEllipse(Ellipse2d ellipse)
        {
            // A unit-circle Bézier mapped by the ellipse's affine transform; an affine map of the
            // control points gives the mapped curve.
            BezierEntity circle = BezierFromCircle(new Circle2d(Point2d.Zero, 1.0));
            Transform2d t = ellipse.FromUnitCircle;
            circle.Transform(t);
            return circle;
        }

        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            if (ent is LineEntity)
            {
                yield return BezierFromLine((ent as LineEntity).Line);
                yield break;
            }
            if (ent is ArcEntity)
            {
                yield return BezierFromArc((ent as ArcEntity).Arc);
                yield break;
            }
            if (ent is CircleEntity)
            {
                yield return BezierFromCircle((ent as CircleEntity).Circle);
                yield break;
            }
            if (ent is EllipseEntity)
            {
                yield return BezierFromEllipse((ent as EllipseEntity).Ellipse);
                yield break;
            }
            // Splines reuse their own curve; other curved entities are sampled and fitted with an
            // open spline first.
            if (ent is CurvedEntity)
            {
                SplineEntity se = ent as SplineEntity;
                Spline2d s = se != null ? se.Curve as Spline2d : new Spline2d((ent as ContinuousEntity).GetPoly(0.001), false);
                yield return new BezierEntity(s.BezierControlPoints);
                yield break;
            }

            // Any other continuous entity, such as a polyline, yields one straight Bézier per
            // segment.
            Poly2d poly = new Poly2d((ent as ContinuousEntity).GetPoly(0.001));
            foreach (Line2d ln in poly.Segments)
                yield return BezierFromLine(ln);
        }

        public override bool CanConvert(Entity ent)
        {
            return ent is ContinuousEntity && !(ent is BezierEntity);
        }
    }

    public class EntityToArcConverter : EntityConverter
    {
        /// <summary>
        /// One point returns itself; ends closer than 0.01 use the centroid; otherwise it averages
        /// the circumcenters of the first point, the last point and each interior point. Two points
        /// leave the loop empty, so the midpoint is returned.
        /// </summary>
        internal static Point2d CalcAverageCenter(Poly2d poly)
        {
            int count = 0;
            int count1 = poly.Count - 1;
            if (count1 == 0)
                return poly[0];
            Point2d zero = Point2d.Zero;
            if (poly[0].DistanceTo(poly[count1]) < 0.01)
            {
                return poly.Centroid;
            }
            for (int i = 1; i < count1; i++)
            {
                Point2d point2d = Arc2d.ThreePointCenter(poly[0], poly[i], poly[count1]);
                zero += point2d;
                count++;
            }
            if (count <= 0)
                return poly[0].Center(poly[count1]);
            return zero / count;
        }

        /// <summary>
        /// The radius is the mean distance from the estimated center to the two ends. The third
        /// point lies one radius from the center, perpendicular to the chord, on the side that
        /// SameSide reports for the center.
        /// </summary>
        ArcEntity FitArc(Poly2d poly)
        {
            Point2d center = CalcAverageCenter(poly);

            double halfLen = (center.DistanceTo(poly.Start) + center.DistanceTo(poly.End)) / 2.0;

            Point2d ch = ((poly.End - poly.Start).Unit()) * halfLen;
            Point2d cv = new Point2d(-ch.Y, ch.X);

            if ((SameSideCode)ch.SameSide(cv, center - poly.Start) != SameSideCode.SameSide)
                cv = -cv;

            return new ArcEntity(new ThreePointArc2d(poly.Start, center + cv, poly.End));
        }

        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            if (ent is LineEntity)
            {
                LineEntity le = ent as LineEntity;
                // A line becomes a three-point arc through its own midpoint.
                yield return new ArcEntity(new ThreePointArc2d(le.A, le.Line.Center(), le.B));
                yield break;
            }
            if (ent is ContinuousEntity)
            {
                Poly2d poly = new Poly2d((ent as ContinuousEntity).GetPoly(0.001));
                // Two samples are handled like a line; fewer than two yield nothing.
                if (poly.Count > 2)
                    yield return FitArc(poly);
                else if (poly.Count == 2)
                    yield return new ArcEntity(new ThreePointArc2d(poly[0], poly[0].Center(poly[1]), poly[1]));
            }
        }

        public override bool CanConvert(Entity ent)
        {
            return ent is ContinuousEntity && !(ent is ArcEntity);
        }
    }

    public class EntityToCircleConverter : EntityConverter
    {
        public override bool CanConvert(Entity ent)
        {
            // Points and drill holes are accepted even though they are not continuous entities.
            return (ent is ContinuousEntity && !(ent is CircleEntity)) || ent is DrillHoleEntity || ent is PointEntity;
        }

        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            if (ent is PointEntity)
            {
                var p = ent as PointEntity;
                // This constructor takes a center and a point on the circle, so the point's vector
                // length becomes the radius.
                yield return new CircleEntity(new Circle2d(p.Center, p.Center + p.Vector));
                yield break;
            }
            if (ent is DrillHoleEntity)
            {
                var d = ent as DrillHoleEntity;
                yield return new CircleEntity(new Circle2d(d.Center, d.Radius));
                yield break;
            }
            if (ent is ArcEntity)
            {
                var a = ent as ArcEntity;
                yield return new CircleEntity(new Circle2d(a.Center, a.Start));
                yield break;
            }
            if (ent is ContinuousEntity)
            {
                var poly = new Poly2d((ent as ContinuousEntity).GetPoly(0.001));
                // Two or fewer samples give no circle.
                if (poly.Count <= 2)
                    yield break;

                var center = EntityToArcConverter.CalcAverageCenter(poly);
                // The radius is the mean of the bounding box's half-width and half-height: a 10 ×
                // 6 box gives 4.
                var averR = (poly.MinMax.Width + poly.MinMax.Height) / 4;

                yield return new CircleEntity(new Circle2d(center, averR));
            }
        }
    }

    public class SeamsToEntityConverter : EntityConverter
    {
        /// <summary>
        /// Yields a copy of the entity with its seam flag cleared, followed by a selected copy of
        /// its seam.
        /// </summary>
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            ContinuousEntity cont = ent as ContinuousEntity;
            Entity res = ent.Clone();
            res.HasSeam = false;
            Entity seam = cont.SeamEntity.Clone();
            seam.IsSelected = true;
            yield return res;
            yield return seam;
        }

        public override bool CanConvert(Entity ent)
        {
            return ent.HasSeam;
        }

        protected override bool OnlyConvertsGeometry
        {
            get
            {
                return false;
            }
        }
    }

    public class FontToEntityConverter : EntityConverter
    {
        public override bool CanConvert(Entity ent)
        {
            return ent is FontEntity;
        }

        /// <summary>
        /// Each glyph entity is cloned before the render transform is applied, so the font entity's
        /// children are not moved.
        /// </summary>
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            FontEntity fe = ent as FontEntity;
            ITransform2d t = fe.RenderTransform;
            foreach (Entity e in fe.Entities)
            {
                var ne = e.Clone();
                ne.Transform(t);
                yield return ne;
            }
        }
    }

    public class CircleToPointConverter : EntityConverter
    {
        public override bool CanConvert(Entity ent)
        {
            return ent is CircleEntity;
        }
        /// <summary>
        /// Only the center is kept; the radius is dropped.
        /// </summary>
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            var circle = ent as CircleEntity;
            yield return new PointEntity(circle.Center);
        }
    }
}
