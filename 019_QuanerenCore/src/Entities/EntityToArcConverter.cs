/*
 * Turns continuous entities into a single arc or circle entity by fitting a circular arc to their
 * geometry. Lines and two-point polylines become arcs with the minimum bulge. Open curves are
 * fitted by sampling points along the curve. Open polylines and other shapes are fitted by
 * averaging the bulges of three-point arcs through their interpolated points. Closed polylines,
 * Beziers, Bezier groups and splines become a full circle around their centroid. The entity's
 * layers, seam, dynamic entities and extension styles are carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
    
    /// <summary>
    /// Attempts to convert any <see cref="ContinuousEntity"/> into a circular arc, or a circle 
    /// if the entity is a closed multipoint. <see cref="ArcEntity"/>s, <see cref="CircleEntity"/>s and
    /// <see cref="EllipseEntity"/>s are not converted.
    /// </summary>
    public class EntityToArcConverter : EntityConverter
    {
        /// <summary>
        /// Estimates a circle center for a point list; EntityToCircleConverter also uses it. For a
        /// single point it returns that point. If the ends lie within 0.011 of each other, it
        /// returns the centroid. Otherwise it averages the three-point centers through the first
        /// point, each interior point and the last point. For example, (-1,0),(0,1),(1,0) has one
        /// interior point and gives (0,0).
        /// </summary>
        internal static Point2d CalcAverageCenter(Poly2d poly)
        {
            var count = 0;
            var maxIndex = poly.Count - 1;
            if (maxIndex == 0) return poly[0];

            var sumOfCenters = Point2d.Zero;
            // With nearly coincident ends, the first and last points can't anchor a three-point
            // center, so the centroid is used.
            if (poly[0].DistanceTo(poly[maxIndex]) <= 0.011)
            {
                return poly.GetCentroid();
            }

            for (var i = 1; i < maxIndex; i++)
            {
                // sum up all "middle" center points to average these together for the "poly" center
                var centralPoint = Arc2d.BestThreePointCenter(poly[0], poly[i], poly[maxIndex]);
                sumOfCenters += centralPoint;
                count++;
            }

            if (count > 0)
            {
                return sumOfCenters/count;
            }
            // Reached only for two points, where no interior point exists; the chord midpoint is
            // returned.
            return poly[0].Center(poly[maxIndex]);
        }

        /// <summary>
        /// Fits an arc through the polyline's first and last points and averages the bulges that
        /// each usable interior point implies. It returns null for fewer than three points.
        /// </summary>
        private static Arc2d FitArc(Poly2d poly)
        {
            if (poly.Count < 3)
            {
                return null;
            }

            var chordCenter = poly.Start.Center(poly.End);
            // Unit vector perpendicular to the chord, taken from the start point turned a quarter
            // turn about the chord midpoint. The tiny arc bends 0.01 that way and is the fallback
            // whenever a three-point arc can't be built or misses the ends.
            var chordCenterPerp = (poly.Start.RotateAbout(chordCenter, Math.PI / 2) - chordCenter).Unit();
            // tiny arc from chord start to end, towards chord center perpendicular (arbitrarily chosen)
            var tinyArc = new Arc2d(poly.Start, (chordCenterPerp * 0.01) + chordCenter, poly.End);

            var bulges = new List<double>();

            // Only interior points are tried. Points within 0.011 of either end add no usable
            // curvature and are skipped.
            foreach (var point in poly.Skip(1).Take(poly.Count - 2))
            {
                // This point is inside or equal to start/end point, so it is useless
                if (point.IsWithinCircle(poly.Start, 0.011) ||
                    point.IsWithinCircle(poly.End, 0.011)) continue;

                Arc2d arc;
                try
                {
                    arc = new Arc2d(poly.Start, point, poly.End);

                    // A constructed arc whose ends drift more than 0.001 from the polyline ends is
                    // replaced by the tiny arc adjusted toward this point.
                    if (!arc.Start.IsWithinCircle(poly.Start, 0.001) || !arc.End.IsWithinCircle(poly.End, 0.001)) 
                        arc = tinyArc.WithClosestMiddle(point);

                }
                catch (InvalidOperationException)
                {
                    arc = tinyArc.WithClosestMiddle(point);
                }
                bulges.Add(arc.Bulge);
            }

            // When every interior point was skipped, half the chord length is used as the bulge.
            // For example, start (0,0) and end (4,0) give a bulge of 2.
            if (bulges.Count == 0)
            {
                bulges.Add(poly.Start.DistanceTo(poly.End) / 2); // maximum bulge
            }
            return new Arc2d(poly.Start, poly.End, bulges.Average());
        }

        private static Arc2d FitArc(Curve2d curve)
        {
            // Sampling spacing is at least 0.25 and aims at about 51 samples, then is spread so
            // the samples fall strictly between the ends. For example, length 102 gives 51 samples
            // about 1.96 apart, and length 1 gives 4 samples 0.2 apart.
            var lengthPerPoint = Math.Max(curve.GetArcLength()/51, .25);
            int points = Math.Max((int)Math.Floor(curve.GetArcLength() / lengthPerPoint), 1);
            lengthPerPoint = curve.GetArcLength() / (points + 1);

            var avgCenter = Point2d.Zero;
            var toleranceIndex = 0;
            var chord = new Line2d(curve.Start, curve.End);

            foreach (var i in Enumerable.Range(1, points))
            {
                var dist = i * lengthPerPoint;

                var curvePoint = curve.PointAtDistance(dist, 0.005);

                var center = Arc2d.ThreePointCenter(curve.Start, curvePoint, curve.End);
                avgCenter += center;
                // Counts samples right of the chord against those on or left of it. The sign of
                // the tally picks the last argument of the arc constructor.
                if (chord.IsLeftOf(curvePoint) == LeftOfCode.Right)
                {
                    toleranceIndex--;
                } else
                {
                    toleranceIndex++;
                }
            }

            avgCenter = avgCenter / points;
            return new Arc2d(curve.Start, avgCenter, curve.End, toleranceIndex > 0);
        }

        private static double AggregateDistance(IEnumerable<Point2d> poly, Point2d point)
        {
            return poly.Sum(polyPoint => polyPoint.DistanceTo(point));
        }

        /// <summary>
        /// Only polylines, Beziers, Bezier groups and splines whose start and end lie within 0.001
        /// count as closed.
        /// </summary>
        private static bool IsClosedMultipoint(ContinuousEntity entity)
        {
            if (entity != null && (entity is PolyEntity || entity is BezierEntity || entity is BezierGroupEntity || entity is SplineEntity))
            {
                return entity.Start.IsWithinCircle(entity.End, 0.001);
            }
            return false;
        }

        /// <summary>
        /// Callers reach this only after IsClosedMultipoint succeeds, so one of the four supported
        /// branches applies.
        /// </summary>
        private static Point2d GetCentroid(ContinuousEntity entity)
        {
            if (entity is PolyEntity polyEntity)
            {
                return polyEntity.Geometry.GetCentroid();
            }
            if (entity is BezierEntity bezierEntity)
            {
                return bezierEntity.Geometry.GetCentroid();
            }
            if (entity is BezierGroupEntity bezierGroupEntity)
            {
                return bezierGroupEntity.Geometry.GetCentroid();
            }
            if (entity is SplineEntity splineEntity)
            {
                return splineEntity.Geometry.GetCentroid();
            }
            throw new NotSupportedException("Entity type not supported.");
        }

        /// <summary>
        /// Branch order matters: lines are matched first, then open curve entities. Only after that
        /// is any remaining continuous entity split into the closed-circle case and the polyline
        /// fit.
        /// </summary>
        protected override IEnumerable<Entity> ConvertCore(Entity ent)
        {
            Entity result = null;
            if (ent is LineEntity ln)
            {
                result = new ArcEntity(ent.Layer, ent.SecondaryLayers, new Arc2d(ln.A, ln.B, Arc2d.MinimumBulge), ln.Seam, 
                    ln.DynamicEntities, ln.ExtensionStyles);
            }
            else if (ent is CurveEntity  curve && !IsClosedMultipoint(curve))
            {
                result = new ArcEntity(curve.Layer, curve.SecondaryLayers, FitArc(curve.Curve), curve.Seam,
                    curve.DynamicEntities, curve.ExtensionStyles);
            }
            else if (ent is ContinuousEntity entity)
            {
                if (IsClosedMultipoint(entity))
                {
                    var centroid = GetCentroid(entity);
                    // The radius is the start point's distance from the centroid, so the circle
                    // passes through the start.
                    var radius = (entity.Start - centroid).Abs();
                    result = new ArcEntity(entity.Layer, entity.SecondaryLayers, new Circle2d(centroid, radius, CircularDirection.Counterclockwise), entity.Seam,
                        entity.DynamicEntities, entity.ExtensionStyles);
                }
                else
                {
                    var p = new Poly2d(entity.GetInterpolatedPoly());
                    // A polyline of fewer than two points leaves the result unassigned.
                    if (p.Count > 2)
                    {
                        result = new ArcEntity(entity.Layer, entity.SecondaryLayers, FitArc(p), entity.Seam, 
                            entity.DynamicEntities, entity.ExtensionStyles);
                    }
                    else if (p.Count == 2)
                    {
                        result = new ArcEntity(entity.Layer, entity.SecondaryLayers, new Arc2d(p[0], p[1], Arc2d.MinimumBulge), entity.Seam,
                            entity.DynamicEntities, entity.ExtensionStyles);
                    }
                }
            }

            // Exactly one element is returned, and it is null when no branch assigned a result.
            return new List<Entity> {result};
        }

        public override bool CanConvert(Entity ent)
        {
            // Arcs, circles and ellipses are excluded as already circular or elliptical.
            return ent is ContinuousEntity && !(ent is ArcEntity || ent is CircleEntity || ent is EllipseEntity);
        }
    }
}
