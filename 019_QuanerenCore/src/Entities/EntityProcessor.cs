/*
 * Builds fillet arcs between two continuous entities and trims both entities to meet the arc.
 * MakeFillet picks the ends nearest a source point and fillets at the crossing of their end
 * segments, falling back to a half-circle when the segments do not cross. FilletJoined handles
 * entities that already share a point. Both are lazy iterators that yield the trimmed first
 * entity, a new ArcEntity and the trimmed second entity, in that order. They use the
 * WithStart/WithEnd and poly/spline helpers for the trimming, and stop before yielding anything
 * when Arc2d.Fillet reports failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    public static class EntityProcessor
    {
        /// <summary>
        /// Four codes count as a meeting of the lines: OnA, OnB, OnAandB and NotOnAorB. This
        /// includes a crossing that lies off both segments. Any other code is treated as no
        /// intersection.
        /// </summary>
        static bool HasIntersection(IntersectionCode code)
        {
            return code == IntersectionCode.OnA || code == IntersectionCode.OnB || code == IntersectionCode.OnAandB
                   || code == IntersectionCode.NotOnAorB;
        }

        /// <summary>
        /// The cross product of the two unit directions is the sine of the signed angle from line1
        /// to line2, so Asin yields theta in [−π/2, π/2]. For example, line1 along +X and line2
        /// along +Y give theta = π/2 and a π/4 rotation. The rotation is centred on line1.A: A is
        /// translated to the origin, the rotation is applied, and A is translated back.
        /// </summary>
        static Line2d GetBisectLine(Line2d line1, Line2d line2)
        {
            var unit1 = (line1.B - line1.A) / line1.A.DistanceTo(line1.B);
            var unit2 = (line2.B - line2.A) / line2.A.DistanceTo(line2.B);

            var theta = Math.Asin(unit1.Cross(unit2));

            var result = new Line2d(line1.A, line1.B);

            var transform = new Transform2d();
            transform.Translate(-line1.A.X, -line1.A.Y);
            transform.Rotate(theta / 2);
            transform.Translate(line1.A.X, line1.A.Y);

            result = LineToLine(transform, result);
            return transform.Transform(result);
        }

        static Line2d LineToLine(Transform2d transform, Line2d line)
        {
            Point2d a;
            PointToPoint(transform, line.A, out a);
            Point2d b;
            PointToPoint(transform, line.B, out b);
            return new Line2d(a, b);
        }
        /// <summary>
        /// Flattens transform.Data and reads its first six values as a, b, c, d, e, f, so Data must
        /// yield at least six doubles in that order. Example: the point (2, 3) with a=1, b=0, c=0,
        /// d=1, e=5, f=7 maps to (7, 10).
        /// </summary>
        static void PointToPoint(Transform2d transform, Point2d point, out Point2d pointOut)
        {
            //// Multiply each point by the transform to find the projected x, y coords
            //// This geometric function is defined by: http://en.wikipedia.org/wiki/Transformation_matrix
            //// x = ax + cy + e, y = bx + dy + f
            var data = transform.Data.Cast<double>().ToArray();
            pointOut = new Point2d((point.X * data[0]) + (point.Y * data[2]) + data[4], (point.X * data[1]) + (point.Y * data[3]) + data[5]);
        }

        /// <summary>
        /// Only the first vertex is replaced by the given point; the others keep their positions.
        /// The poly must contain at least one point or the index throws.
        /// </summary>
        static Poly2d GetPolyWithStart(Poly2d poly, Point2d point)
        {
            var points = poly.ToArray();
            points[0] = point;
            return new Poly2d(points);
        }

        /// <summary>
        /// Only the last vertex is replaced; an empty poly makes index −1 and throws.
        /// </summary>
        static Poly2d GetPolyWithEnd(Poly2d poly, Point2d point)
        {
            var points = poly.ToArray();
            points[points.Length - 1] = point;
            return new Poly2d(points);
        }

        /// <summary>
        /// Works on spline control points instead of vertices. IsClosed is passed on, so a closed
        /// spline stays closed.
        /// </summary>
        static Spline2d GetSplineWithStart(Spline2d spline, Point2d point)
        {
            var points = spline.ControlPoints.ToArray();
            points[0] = point;
            return new Spline2d(points, spline.IsClosed);
        }

        static Spline2d GetSplineWithEnd(Spline2d spline, Point2d point)
        {
            var points = spline.ControlPoints.ToArray();
            points[points.Length-1] = point;
            return new Spline2d(points, spline.IsClosed);
        }

        /// <summary>
        /// Tries LineEntity, PolyEntity and SplineEntity in turn. Each As call is expected to give
        /// null when the type does not match, which hands over to the next alternative in the ??
        /// chain.
        /// </summary>
        static ContinuousEntity WithStart(ContinuousEntity entity, Point2d point)
        {
            return entity.As<LineEntity, ContinuousEntity>(e => e.WithStart(point)) ??
                   entity.As<PolyEntity, ContinuousEntity>(e => e.With(null, null, GetPolyWithStart(e.Geometry, point)))
                   ?? entity.As<SplineEntity, ContinuousEntity>(e => e.WithGeometry(GetSplineWithStart(e.Geometry, point)));
        }

        static ContinuousEntity WithEnd(ContinuousEntity entity, Point2d point)
        {
            return entity.As<LineEntity, ContinuousEntity>(e => e.WithEnd(point)) ??
                   entity.As<PolyEntity, ContinuousEntity>(e => e.With(null, null, GetPolyWithEnd(e.Geometry, point)))
                   ?? entity.As<SplineEntity, ContinuousEntity>(e => e.WithGeometry(GetSplineWithEnd(e.Geometry, point)));
        }

        /// <summary>
        /// Because this is an iterator, nothing is computed until the caller enumerates, and any
        /// exception surfaces at that point. sourceRadius becomes the radius of the arc in both
        /// branches.
        /// </summary>
        public static IEnumerable<Entity> MakeFillet(Point2d sourcePoint, double sourceRadius, ContinuousEntity entity1, ContinuousEntity entity2)
        {
            var poly1 = entity1 as PolyEntity;
            // Only polys with more than two points are handled segment by segment. A two-point
            // poly takes the plain Start-to-End line path.
            var isPoly1 = poly1 != null && poly1.Points.Count() > 2;

            var poly2 = entity2 as PolyEntity;
            var isPoly2 = poly2 != null && poly2.Points.Count() > 2;

            //entity1 becomes either the start or end of entity1
            var poly1point = entity1.Start;
            // isEnd1 becomes true when entity1's start side is the one nearer sourcePoint. The
            // first yield then moves entity1's start.
            var isEnd1 = false;

            //entity2 becomes either the start or end of entity2
            var isStart2 = false;

            Line2d line1;
            Point2d poly1PointOut;


            var poly1Geom = poly1?.Geometry;

            // A tie goes to the start side. poly1PointOut is the point one step back along entity1
            // from the chosen end, and becomes the first arm point for Arc2d.Fillet. For a poly
            // P0..Pn taken at its end, line1 is the last segment, poly1PointOut is P(n−1) and
            // poly1point is Pn.
            if (sourcePoint.DistanceTo(entity1.End) < sourcePoint.DistanceTo(poly1point))
            {
                line1 = isPoly1 ? poly1Geom.EndLine : new Line2d(entity1.Start, entity1.End);
                poly1PointOut = isPoly1 ? poly1Geom.EndLine.A : poly1point;
                poly1point = entity1.End;
            }
            else
            {
                line1 = isPoly1 ? poly1Geom.StartLine : new Line2d(entity1.Start, entity1.End);
                poly1PointOut = isPoly1 ? poly1Geom[1] : entity1.End;
                isEnd1 = true;
            }

            Line2d line2;
            Point2d poly2Point;
            var poly2Geom = poly2?.Geometry;

            // entity2's near end is chosen by distance to entity1's chosen end, not to
            // sourcePoint. line2 is oriented to start at that near end. poly2Point is the next
            // vertex along from that end, or the far end of a plain line.
            if (poly1point.DistanceTo(entity2.End) < poly1point.DistanceTo(entity2.Start))
            {
                line2 = isPoly2 ? poly2Geom.EndLine.Reverse() : new Line2d(entity2.End, entity2.Start);
                poly2Point = isPoly2 ? poly2Geom.EndLine.A : entity2.Start;
            }
            else
            {
                line2 = isPoly2 ? poly2Geom.StartLine : new Line2d(entity2.Start, entity2.End);
                poly2Point = isPoly2 ? poly2Geom.StartLine.B : entity2.End;
                isStart2 = true;
            }

            Point2d center;
            Point2d intersect;
            // Intersecting line2 with line1 locates the corner where the fillet arms meet.
            var intersectionCode = line2.Intersection(line1, out intersect);
            if (HasIntersection(intersectionCode))
            {
                line2 = new Line2d(intersect, line2.B);
                line1 = new Line2d(intersect, line2.B);
                var bisectLine = GetBisectLine(line1, line2);
                center = bisectLine.Perpendicular(poly1point);
            }
            else
            {
                // When there is no crossing, for instance with parallel segments, the centre is
                // derived from poly1point and its perpendicular onto line2.
                center = line2.Perpendicular(poly1point).Center(poly1point);
            }

            //This represents the fillet between the two lines so the user can see the change
            Arc2d fillet;

            if (HasIntersection(intersectionCode))
            {
                // The arc is fitted to the corner at intersect, with arms toward poly1PointOut and
                // poly2Point. On failure the sequence ends empty, since nothing has been yielded
                // yet.
                var result = Arc2d.Fillet(sourceRadius, poly1PointOut, intersect, poly2Point);
                if (!result.Success)
                    yield break;
                fillet = result.Geometry;
            }
            else
            {
                //otherwise just use the perpendicular from the accute angle with a semicircle
                var poly1Angle = (poly1point - center).Angle;
                // This is a half-turn of sourceRadius that starts at poly1point's angle as seen
                // from the centre.
                fillet = new Arc2d(center, sourceRadius, poly1Angle, Math.PI);
                var perp = line1.Perpendicular(fillet.Middle);
                // If the arc's middle projects onto line1 within its ends, using a 0.2 tolerance,
                // the sweep is flipped to −π so that the other half-circle is used.
                if (perp.IsBetween(line1.A, line1.B, .2))
                {
                    fillet = new Arc2d(center, sourceRadius, poly1Angle, -Math.PI);
                }
            }

            // entity1 ends at the arc's start and entity2 at its end, so the three yielded pieces
            // connect in sequence.
            yield return isEnd1 ? WithStart(entity1, fillet.Start) : WithEnd(entity1, fillet.Start);
            // The arc takes entity1's layer, secondary layers and seam, and has no dynamic
            // entities.
            yield return new ArcEntity(entity1.Layer, entity1.SecondaryLayers, fillet, entity1.Seam, new List<DynamicEntity>().AsReadOnly());
            yield return isStart2 ? WithStart(entity2, fillet.End) : WithEnd(entity2, fillet.End);
        }

        
        /// <summary>
        /// Yields four endpoints, entity1's pair first and then entity2's. A poly with more than
        /// two points gives its first and last vertices.
        /// </summary>
        static IEnumerable<Point2d> GetPoints(ContinuousEntity entity1, ContinuousEntity entity2)
        {
            var poly1 = entity1 as PolyEntity;
            var isPoly1 = poly1 != null && poly1.Geometry.Count > 2;
            var poly2 = entity2 as PolyEntity;
            var isPoly2 = poly2 != null && poly2.Geometry.Count > 2;
            if (isPoly1)
            {
                yield return poly1.Geometry.StartLine.A;
                yield return poly1.Geometry.EndLine.B;
            }
            else
            {
                yield return entity1.Start;
                yield return entity1.End;
            }
            if (isPoly2)
            {
                yield return poly2.Geometry.StartLine.A;
                yield return poly2.Geometry.EndLine.B;
            }
            else
            {
                yield return entity2.Start;
                yield return entity2.End;
            }
        }

        /// <summary>
        /// Matching uses exact equality through Contains. For a poly, the outer vertices are tested
        /// before Start and End. If no endpoint is among the points, InvalidOperationException is
        /// thrown.
        /// </summary>
        static Point2d GetMatchingPoint(Point2d[] points, ContinuousEntity entity)
        {
            var polyEntity = entity as PolyEntity;
            if (polyEntity != null)
            {
                var geom = polyEntity.Geometry;
                if (points.Contains(geom.StartLine.A))
                {
                    return geom.StartLine.A;
                }
                if (points.Contains(geom.EndLine.B))
                {
                    return geom.EndLine.B;
                }
            }
            if (points.Contains(entity.Start))
            {
                return entity.Start;
            }
            if (points.Contains(entity.End)) return entity.End;
            throw new InvalidOperationException("no matching points!");
        }

        /// <summary>
        /// Worked example: line1 (0,0)-(10,0), line2 (10,0)-(10,10), commonPoint (10,0). The far
        /// ends are (0,0) and (10,10). The arc is fitted to that corner, then line1 keeps its start
        /// and gets its end moved, while line2 gets its start moved. An entity of another type
        /// yields no piece for its side.
        /// </summary>
        public static IEnumerable<Entity> FilletJoined(double radius, ContinuousEntity entity1, ContinuousEntity entity2, Point2d commonPoint)
        {
            var line1 = entity1 as LineEntity;
            var line2 = entity2 as LineEntity;
            var poly1 = entity1 as PolyEntity;
            var isPoly1 = poly1 != null && poly1.Geometry.Count > 2;
            var poly2 = entity2 as PolyEntity;
            var isPoly2 = poly2 != null && poly2.Geometry.Count > 2;
            var spline1 = entity1 as SplineEntity;
            var spline2 = entity2 as SplineEntity;
            // Distinct merges endpoints that are exactly equal, such as a shared corner given by
            // both entities.
            var points = GetPoints(entity1, entity2).Distinct().ToArray();
            //First Calculate all the endpoints used by the given entities
            var pointsList = points.ToList();
            // Endpoints within 0.001 of commonPoint are dropped, leaving the far ends. The loop
            // enumerates the array while removing from the separate list, so the collection being
            // enumerated is never modified.
            foreach (var point in points.Where(p => p.IsWithinCircle(commonPoint, .001)))
            {
                pointsList.Remove(point);
            }

            var remainingPoints = pointsList.ToArray();

            var poly1Point = GetMatchingPoint(remainingPoints, entity1);
            var poly2Point = GetMatchingPoint(remainingPoints, entity2);
            var result = Arc2d.Fillet(radius, poly1Point, commonPoint, poly2Point);
            if (!result.Success)
                yield break;

            // Branches are tested in order: spline, poly with more than two points, line, then a
            // two-point poly. The first one that matches decides how the first entity is trimmed.
            if (spline1 != null)
            {
                yield return poly1Point.IsWithinCircle(spline1.Start, .01) ? spline1.WithGeometry(GetSplineWithEnd(spline1.Geometry, result.Geometry.Start)) : spline1.WithGeometry(GetSplineWithStart(spline1.Geometry, result.Geometry.Start));
            }
            else if (isPoly1)
            {
                var geom = poly1.Geometry;
                yield return poly1Point.IsWithinCircle(geom.StartLine.A, .01) ? poly1.With(null, null, GetPolyWithEnd(geom, result.Geometry.Start)) : poly1.With(null, null, GetPolyWithStart(geom, result.Geometry.Start));
            }
            else if (line1 != null)
            {
                yield return poly1Point.IsWithinCircle(line1.A, .01) ? line1.WithEnd(result.Geometry.Start) : line1.WithStart(result.Geometry.Start);
            }
            else if (poly1 != null)
            {
                // A two-point poly becomes a LineEntity that keeps the poly's dynamic entities.
                // The end chosen by the looser 0.011 tolerance is kept.
                var newLine = poly1Point.IsWithinCircle(poly1.Start, .011) ? new Line2d(poly1.Start, result.Geometry.Start) : new Line2d(result.Geometry.Start, poly1.End);
                yield return new LineEntity(poly1.Layer, poly1.SecondaryLayers, newLine, poly1.Seam, poly1.DynamicEntities);
            }

            yield return new ArcEntity(entity1.Layer, entity1.SecondaryLayers, result.Geometry, entity1.Seam, new List<DynamicEntity>().AsReadOnly());

            // Mirrors the entity1 branches, except that each test is made against entity2's end
            // side, and the arc's end point is used.
            if (spline2 != null)
            {
                yield return poly2Point.IsWithinCircle(spline2.End, .01) ? spline2.WithGeometry(GetSplineWithStart(spline2.Geometry, result.Geometry.End)) : spline2.WithGeometry(GetSplineWithEnd(spline2.Geometry, result.Geometry.End));
            }
            else if (isPoly2)
            {
                var geom = poly2.Geometry;
                yield return poly2Point.IsWithinCircle(geom.EndLine.B, .01) ? poly2.With(null, null, GetPolyWithStart(geom, result.Geometry.End)) : poly2.With(null, null, GetPolyWithEnd(geom, result.Geometry.End));
            }
            else if (line2 != null)
            {
                yield return poly2Point.IsWithinCircle(line2.A, .01) ? line2.WithEnd(result.Geometry.End) : line2.WithStart(result.Geometry.End);
            }
            else if (poly2 != null)
            {
                var newLine = poly2Point.IsWithinCircle(poly2.Start, .011) ? new Line2d(poly2.Start, result.Geometry.End) : new Line2d(result.Geometry.End, poly2.End);
                yield return new LineEntity(poly2.Layer, poly2.SecondaryLayers, newLine, poly2.Seam, poly2.DynamicEntities);
            }

        }
    }
}
