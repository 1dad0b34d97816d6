using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// Shared step of the corner finders: every polyline target is split at the interior points the
    /// given test picks, and the pieces become the target's returned polylines.
    /// </summary>
    internal static class CornerSplitting
    {
        /// <summary>
        /// The test gets the polyline and the index of an interior point.
        /// </summary>
        public static void SplitPolylines(TargetSetCollection targetSetCollection, Func<Poly2d, int, bool> isBreakPoint)
        {
            foreach (var targetSetPoly in targetSetCollection.OfType<TargetSetPoly>())
            {
                if (!(targetSetPoly.TargetEntity is PolyEntity entity))
                {
                    continue;
                }

                var geometry = entity.Geometry;
                var pointsToBreak = new List<int>();
                for (var j = 1; j < geometry.Count - 1; j++)
                {
                    if (isBreakPoint(geometry, j))
                    {
                        pointsToBreak.Add(j);
                    }
                }

                if (!pointsToBreak.Any())
                {
                    continue;
                }

                foreach (var item in entity.Split(pointsToBreak.ToArray()).Result)
                {
                    var polyEntity = item as PolyEntity
                                     ?? new PolyEntity(item.Layer, item.SecondaryLayers, item.GetPoly(new PositiveDouble(0.001)), item.Seam, item.DynamicEntities);
                    targetSetPoly.ReturnPolyEntities.Add(polyEntity);
                    targetSetPoly.ReturnPolys.Add(polyEntity.Geometry);
                }
            }
        }

        /// <summary>
        /// Change of direction at point j in degrees: 0 for a straight run, 180 for a turn back.
        /// </summary>
        public static double TurnAngle(Poly2d geometry, int j)
        {
            var incoming = geometry[j] - geometry[j - 1];
            var outgoing = geometry[j + 1] - geometry[j];
            if (incoming.Abs() <= 0 || outgoing.Abs() <= 0)
            {
                return 0;
            }
            return CallabexMath.ToDegrees(Point2d.AngleBetween(incoming, outgoing));
        }

        /// <summary>
        /// Radius of the circle through points j - 1, j and j + 1; straight points give infinity.
        /// </summary>
        public static double LocalRadius(Poly2d geometry, int j)
        {
            var a = geometry[j - 1];
            var b = geometry[j];
            var c = geometry[j + 1];
            var cross = Math.Abs((b - a).Cross(c - a));
            if (cross < 1e-12)
            {
                return double.PositiveInfinity;
            }
            return a.DistanceTo(b) * b.DistanceTo(c) * c.DistanceTo(a) / (2 * cross);
        }
    }

    /// <summary>
    /// Splits polylines at every point where the direction turns by at least the absolute corner
    /// angle, whatever the lengths around it.
    /// </summary>
    public class AbsoluteCornerFinder
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null)
                return;

            var absoluteCorner = config.Breakpoints.AbsoluteCorner;
            CornerSplitting.SplitPolylines(targetSetCollection,
                (geometry, j) => CornerSplitting.TurnAngle(geometry, j) >= absoluteCorner);
        }
    }

    /// <summary>
    /// Splits polylines at sharp corners: the direction turns by at least the corner angle and both
    /// segments meeting there are at least the shortest feature length, so short chamfers are not
    /// split off.
    /// </summary>
    public class HardCornerFinder
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null)
                return;

            var cornerAngle = config.Breakpoints.CornerAngle;
            var shortestFeature = config.Breakpoints.HardCorners.ShortestFeatureLength;
            CornerSplitting.SplitPolylines(targetSetCollection, (geometry, j) =>
                CornerSplitting.TurnAngle(geometry, j) >= cornerAngle
                && geometry[j - 1].DistanceTo(geometry[j]) >= shortestFeature
                && geometry[j].DistanceTo(geometry[j + 1]) >= shortestFeature);
        }
    }

    /// <summary>
    /// Splits polylines at soft corners: the direction turns by at least the transition angle and
    /// the curve is much tighter there than at the neighbouring points, by at least the minimum
    /// radius ratio.
    /// </summary>
    public class SoftCornerFinder
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null)
                return;

            var transitionAngle = config.Breakpoints.TransitionAngle;
            var minRadiusRatio = config.Breakpoints.SoftCorners.MinRadiusRatio;
            CornerSplitting.SplitPolylines(targetSetCollection, (geometry, j) =>
            {
                if (CornerSplitting.TurnAngle(geometry, j) < transitionAngle)
                {
                    return false;
                }

                var radius = CornerSplitting.LocalRadius(geometry, j);
                var before = j > 1 ? CornerSplitting.LocalRadius(geometry, j - 1) : double.PositiveInfinity;
                var after = j < geometry.Count - 2 ? CornerSplitting.LocalRadius(geometry, j + 1) : double.PositiveInfinity;
                var neighbour = Math.Min(before, after);
                return radius > 0 && neighbour / radius >= minRadiusRatio;
            });
        }
    }
}
