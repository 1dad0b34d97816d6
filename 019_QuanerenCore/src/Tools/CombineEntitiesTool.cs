/*
 * Merges a list of continuous entities into one entity, choosing a strategy from the mix of input
 * types: bezier-only lists are joined into a bezier group, and line/poly lists are concatenated
 * into a polyline. Beziers mixed with polys are flattened and fitted into a spline. Arc-only lists
 * become one arc or circle when they share a circle, otherwise a spline; other mixes become a
 * polyline or spline. Each combiner takes layer, secondary layers and seam from one representative
 * input and passes its result through GetEntityWithUpdatedDynamicEntities with all inputs. A null
 * result means the inputs could not be combined.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Mathematics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Tools
{
    public static class CombineEntitiesTool
    {
        /// <summary>
        /// True for the six types that GetPoints can turn into points.
        /// </summary>
        public static bool IsSupportedEntityType(Entity entity)
        {
            return entity is ArcEntity ||
                   entity is BezierEntity ||
                   entity is BezierGroupEntity ||
                   entity is LineEntity ||
                   entity is PolyEntity ||
                   entity is SplineEntity;
        }

        /// <summary>
        /// Lines give their two endpoints, polys their vertices and splines their control points;
        /// curved types are flattened to polylines, beziers at a finer tolerance (0.002) than arcs
        /// (0.04). Other types give null, which callers filter out.
        /// </summary>
        private static IEnumerable<Point2d> GetPoints(ContinuousEntity entity)
        {
            switch (entity)
            {
                case LineEntity line:
                    return new[] { line.A, line.B };
                case PolyEntity poly:
                    return poly.Points;
                case SplineEntity spline:
                    return spline.ControlPoints;
                case BezierEntity bezier:
                    return bezier.GetPoly(new PositiveDouble(0.002)).Points;
                case BezierGroupEntity group:
                    return group.GetPoly(new PositiveDouble(0.002)).Points;
                case ArcEntity arc:
                    return arc.GetPoly(new PositiveDouble(0.04)).Points;
                default:
                    return null;
            }
        }

        private static Entity CombineIntoPolyline(IList<ContinuousEntity> entities)
        {
            // Points are concatenated in list order with no reordering or reversal, so the
            // polyline follows the order of the input list.
            var points = entities
                .Select(GetPoints)
                .Where(c => c != null)
                .SelectMany(c => c)
                .ToList();
            if (points.Count < 2)
                return null;

            // Adjacent entities repeat their shared endpoint, so points within 0.001 of each other
            // are reduced here.
            points = points.RemoveOverlappingPoints(0.001, 3);

            // Layer data comes from the first PolyEntity if any, otherwise from the first entity.
            var firstPolyEntity = (entities.FirstOrDefault(e => e is PolyEntity) ?? entities[0]);
            var combined = new PolyEntity(firstPolyEntity.Layer, firstPolyEntity.SecondaryLayers, points, firstPolyEntity.Seam.Clone(), new List<DynamicEntity>().AsReadOnly());
            // The new poly starts with no dynamic entities; the source list is then given to
            // GetEntityWithUpdatedDynamicEntities.
            return combined.GetEntityWithUpdatedDynamicEntities(entities);
        }

        private static Entity CombineIntoSpline(IList<ContinuousEntity> entities)
        {
            // Unlike the polyline path, the entities are first arranged into a continuous
            // counterclockwise perimeter within Entity.JoinTolerance, so points are gathered in
            // connected order.
            var cycle = new EntityCollection(entities).GetGroupedEntities(PerimeterOptions.OnlyContinuous, DirectionConstraint.CounterClockwise, CycleGroups.Continuous, Entity.JoinTolerance, null).Perimeter;
            var points = cycle
                .Select(GetPoints)
                .Where(c => c != null)
                .SelectMany(c => c)
                .ToList();
            if (points.Count < 2)
                return null;

            // Closure is tested before overlap removal, which may drop a repeated closing point;
            // ends within 0.011 make a closed spline.
            var isClosed = points[0].IsWithinCircle(points.Last(), 0.011);
            points = points.RemoveOverlappingPoints(0.001, 1);
            // A spline needs at least four points, so a lone line (two points) yields null.
            if (points.Count < 4)
                return null;

            var firstSplineEntity = (entities.FirstOrDefault(e => e is SplineEntity) ?? entities[0]);
            var combined = new SplineEntity(firstSplineEntity.Layer, firstSplineEntity.SecondaryLayers, new Spline2d(points, isClosed), firstSplineEntity.Seam.Clone(), new List<DynamicEntity>().AsReadOnly());
            return combined.GetEntityWithUpdatedDynamicEntities(entities);
        }

        /// <summary>
        /// Wraps a single bezier in a group so Join receives one uniform type.
        /// </summary>
        private static BezierGroup2d GetBezierGroup(ContinuousEntity entity)
        {
            switch (entity)
            {
                case BezierEntity bezier:
                    return new BezierGroup2d(bezier.Geometry);
                case BezierGroupEntity group:
                    return group.Geometry;
                default:
                    return null;
            }
        }

        private static Entity CombineBeziers(IList<ContinuousEntity> entities)
        {
            var beziers = entities
                .Select(GetBezierGroup)
                .Where(e => e != null)
                .ToList();
            if (beziers.Count == 0)
                return null;

            // Because beziers is non-empty, at least one bezier entity exists and First finds it.
            var firstBezierEntity = entities.First(e => e is BezierEntity || e is BezierGroupEntity);
            // Any exception from joining or building the entity becomes a null result, like other
            // cases that cannot be combined.
            try
            {
                var combinedGroup = BezierGroup2d.Join(beziers, BezierGroup2d.TangentStyle.All, new PositiveDouble(0.00001));
                var combined = new BezierGroupEntity(firstBezierEntity.Layer, firstBezierEntity.SecondaryLayers, combinedGroup, firstBezierEntity.Seam.Clone(), new List<DynamicEntity>().AsReadOnly());
                return combined.GetEntityWithUpdatedDynamicEntities(entities);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Entity CombineBeziersAndPoly(IList<ContinuousEntity> entities, double tolerance)
        {
            // A non-positive tolerance falls back to 0.01; for example, 0 gives 0.01.
            var polyTolerance = new PositiveDouble(tolerance > 0 ? tolerance : 0.01);
            // Each bezier is flattened at that tolerance. Results with more than three points
            // become spline entities, otherwise poly entities. The other inputs are appended after
            // them, and CombineIntoSpline rebuilds the order from the perimeter.
            return CombineIntoSpline((entities.Where(e => e is BezierEntity || e is BezierGroupEntity).Select(e =>
            {
                var poly = e.GetPoly(polyTolerance);
                var polyEntity = new PolyEntity(e.Layer, e.SecondaryLayers, poly, e.Seam, e.DynamicEntities);
                return poly.Count > 3 ? new SplineEntity(polyEntity) : (Entity)polyEntity;
            }).Concat(entities.Where(e => !(e is BezierEntity) && !(e is BezierGroupEntity)))).OfType<ContinuousEntity>().ToList());
        }

        private static Entity CombineArcs(IList<ContinuousEntity> entities)
        {
            // The cast throws on any non-arc; Combine only calls this with all-arc lists.
            var arcs = entities.Cast<ArcEntity>().ToList();
            if (arcs.Count < 2)
                return null;

            // Pairwise check: centers within 0.011, same direction and radii within 0.011; the
            // first mismatch stops both loops.
            var allSharedCenters = true;
            for (var i = 0; i < arcs.Count - 1; i++)
            {
                for (var j = i + 1; j < arcs.Count; j++)
                {
                    var center = arcs[i].Center;
                    if (!center.IsWithinCircle(arcs[j].Center, 0.011) || arcs[i].Direction != arcs[j].Direction || Math.Abs(arcs[i].Radius - arcs[j].Radius) > 0.011)
                    {
                        allSharedCenters = false;
                        break;
                    }
                }
                if (!allSharedCenters)
                    break;
            }

            var totalSweepAngle = 0d;
            // Endpoints within 0.011 of an existing key count toward that key, so the first point
            // seen in a cluster represents it.
            var pointFreq = new Dictionary<Point2d, ushort>();
            foreach (var arc in arcs)
            {
                totalSweepAngle += arc.SweepAngle;
                void AddPointToPointFreq(Point2d point)
                {
                    foreach (var p in pointFreq.Keys)
                    {
                        if (p.IsWithinCircle(point, 0.011))
                        {
                            pointFreq[p]++;
                            return;
                        }
                    }

                    pointFreq[point] = 1;
                }

                AddPointToPointFreq(arc.Start);
                AddPointToPointFreq(arc.End);
            }

            // n arcs in an open chain share n-1 joints, giving n+1 distinct points; a closed ring
            // gives n. For example, three chained arcs have six endpoints and four distinct
            // points.
            var alwaysConnected = pointFreq.Count == arcs.Count + 1;
            // Arcs that connect but do not lie on one circle are fitted with a spline.
            if (!allSharedCenters && (alwaysConnected || pointFreq.Count == arcs.Count))
                return CombineIntoSpline(entities);

            var firstArc = arcs.First();
            // Reaching here with n distinct points implies a shared circle. Two half arcs of π
            // each sum to 2π and become a full circle.
            if (pointFreq.Count == arcs.Count && Math.Abs(Math.Abs(totalSweepAngle) - 2 * Math.PI) < 0.040) // The total sweep angle may only come close to a full turn (e.g. 6.28); arcs forming a closed ring don't repeat a point at the start/end
            {
                var circle = new Circle2d(firstArc.Center, firstArc.Radius, firstArc.Direction);
                var circleEntity = new CircleEntity(firstArc.Layer, firstArc.SecondaryLayers, circle, firstArc.Seam, firstArc.DynamicEntities);
                return circleEntity.GetEntityWithUpdatedDynamicEntities(entities);
            }

            // Disconnected arcs, or a ring short of a full turn, cannot merge into one arc.
            if (!alwaysConnected)
                return null;

            // Points counted once are the chain's free ends; the start angle comes from the first
            // arc whose Start matches one and stays 0 if none does.
            var startPoints = pointFreq.Where(pair => pair.Value == 1).Select(pair => pair.Key).ToList();
            var startAngle = 0d;
            foreach (var point in startPoints)
            {
                var found = false;
                foreach (var arc in arcs)
                {
                    if (arc.Start.IsWithinCircle(point, 0.011))
                    {
                        startAngle = arc.StartAngle;
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }

            // The merged arc starts at that angle and sweeps the summed angle of all the arcs.
            var arcGeometry = new Arc2d(firstArc.Center, firstArc.Radius, startAngle, totalSweepAngle, false);
            var arcEntity = new ArcEntity(firstArc.Layer, firstArc.SecondaryLayers, arcGeometry, firstArc.Seam, firstArc.DynamicEntities);
            return arcEntity.GetEntityWithUpdatedDynamicEntities(entities);
        }

        /// <summary>
        /// Combines continuous entities
        /// </summary>
        /// <param name="polyTolerance">Used when combining with a <see cref="PolyEntity"/></param>
        public static Entity Combine(IList<ContinuousEntity> entities, double polyTolerance)
        {
            // An empty list satisfies this All and reaches CombineBeziers, which returns null.
            // Order matters: later checks only see lists not matched earlier, so the third branch
            // gets beziers mixed with polys.
            if (entities.All(e => e is BezierEntity || e is BezierGroupEntity))
                return CombineBeziers(entities);
            if (entities.All(e => e is PolyEntity || e is LineEntity))
                return CombineIntoPolyline(entities);
            if (entities.All(e => e is BezierEntity || e is BezierGroupEntity || e is PolyEntity))
                return CombineBeziersAndPoly(entities, polyTolerance);
            if (entities.All(e => e is ArcEntity))
                return CombineArcs(entities);
            // Remaining mixes without splines or arcs, for example a bezier plus a line, become a
            // polyline via flattened points.
            if (!entities.Any(e => e is SplineEntity || e is ArcEntity))
                return CombineIntoPolyline(entities);
            // Any remaining mix containing a spline or an arc is fitted with a spline.
            return CombineIntoSpline(entities);
        }
    }
}
