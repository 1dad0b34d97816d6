/*
 * Computes, once at construction, the edited form of a source entity for an extend or trim
 * operation toward a destination entity. The constructor stores its inputs, may snap the target
 * point onto a curve destination, and then calls GetNewSourceEntity. That method dispatches by
 * entity type and behavior to the extend or trim helpers. Every helper uses the same target point:
 * ClosestPointOnDestination when set, otherwise IntersectionPoint. SourceSide decides which end
 * moves, or which split piece is dropped. Extend helpers also rebuild anchor dynamic entities so
 * anchor spacing survives the length change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using NonnegativeDouble = Quaneren.Core.Mathematics.NonnegativeDouble;

namespace Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimLegacy
{
    /// <summary>
    /// All properties are get-only and NewSourceEntity is fixed during construction, so a different
    /// target or behavior needs a new instance.
    /// </summary>
    public class ExtendTrimToolIntersectionResult
    {
        public ExtendTrimToolIntersectionResult(
            ExtendTrimToolBehavior behavior,
            ContinuousEntity sourceEntity,
            ExtendTrimToolEntitySide sourceSide,
            ContinuousEntity destinationEntity,
            IntersectionCode intersectionCode, 
            Point2d intersectionPoint,
            double intersectionDistance,
            bool isJunction = false
        )
        {
            Behavior = behavior;
            SourceEntity = sourceEntity;
            SourceSide = sourceSide;
            IntersectionCode = intersectionCode;
            IntersectionPoint = intersectionPoint;
            IntersectionDistance = intersectionDistance;
            IsJunction = isJunction;
            // The destination is read only here and not kept. For junctions and for destinations
            // that are not curve entities, the property stays null and helpers fall back to
            // IntersectionPoint.
            if (!isJunction && destinationEntity is CurveEntity)
                ClosestPointOnDestination = destinationEntity.ClosestCurvePoint(intersectionPoint);
            // Must run last, because the helpers read Behavior, SourceSide, SourceEntity and
            // ClosestPointOnDestination, which are all assigned above.
            NewSourceEntity = GetNewSourceEntity();
        }

        public ExtendTrimToolBehavior Behavior { get; }
        public ContinuousEntity SourceEntity { get; }
        public ExtendTrimToolEntitySide SourceSide { get; }

        /// <summary>
        /// Any side value other than Start yields the entity's End.
        /// </summary>
        public Point2d SourceSidePoint
        {
            get
            {
                switch (SourceSide)
                {
                    case ExtendTrimToolEntitySide.Start: return SourceEntity.Start;
                    default: return SourceEntity.End;
                }
            }
        }

        public IntersectionCode IntersectionCode { get; }
        public Point2d IntersectionPoint { get; }
        public double IntersectionDistance { get; }
        public bool IsJunction { get; }

        /// <summary>
        /// <para>When the destination is a curve entity, the closest point
        /// found on the destination entity to the requested intersection.</para>
        ///
        /// <para>If null the intersection point should be used.</para>
        /// </summary>
        public Point2d? ClosestPointOnDestination { get; }

        /// <summary>
        /// Gets the resulting source line.
        /// </summary>
        /// <seealso cref="SourceEntity"/>
        /// <seealso cref="SourceSide"/>
        public Entity NewSourceEntity { get; }

        /// <summary>
        /// Returns a copy of the old entity's dynamic entities in which the first anchor is
        /// replaced by one recomputed for the new arc length. The side that did not move keeps its
        /// offset, so anchors stay in place relative to the fixed end.
        /// </summary>
        private ReadOnlyCollection<DynamicEntity> ExtendAnchor(ContinuousEntity oldEntity, ContinuousEntity newEntity)
        {
            var dynamicEntities = oldEntity.DynamicEntities.ToList();
            var anchorEntity = dynamicEntities.FirstOrDefault(e => e is Anchor) as Anchor;
            // With no anchor, the copied list is returned unchanged.
            if (anchorEntity == null) return dynamicEntities.AsReadOnly();

            // Only the first anchor is replaced; any further anchors are carried over as they are.
            dynamicEntities.Remove(anchorEntity);

            if (anchorEntity.Count == 1)
            {
                // A single anchor keeps its absolute position on the curve. Example: old length
                // 100, new length 120 after extending the start, anchor at 10 from start gives 10
                // + 120 - 100 = 30. Extending the end leaves the distance unchanged.
                var distanceFromStart = SourceSide == ExtendTrimToolEntitySide.Start
                    ? anchorEntity.DistanceFromStart + newEntity.GetArcLength() - oldEntity.GetArcLength()
                    : anchorEntity.DistanceFromStart;

                dynamicEntities.Add(
                    anchorEntity.With(
                        distanceFromStart: new NonnegativeDouble(distanceFromStart, 1e-5)
                    )
                );

                return dynamicEntities.AsReadOnly();
            }

            var oldLength = oldEntity.GetArcLength();
            var newLength = newEntity.GetArcLength();
            var dLength = newLength - oldLength;

            // Spacing between consecutive anchors over the old span. Example: length 100, 10 from
            // start, 10 from end, 5 anchors gives (100 - 10 - 10) / 4 = 20.
            var delta = (oldLength - anchorEntity.DistanceFromStart - anchorEntity.DistanceFromEnd) / (anchorEntity.Count - 1);
            // Whole spacings that fit into the length change. Continuing the example, extending by
            // 45 gives floor(2.25) = 2 extra anchors, 7 in total. A shortening of 30 gives
            // floor(-1.5) = -2, removing two anchors.
            var extraAnchors = (int) Math.Floor(dLength / delta);
            var newAnchorCount = anchorEntity.Count + extraAnchors;

            switch (SourceSide)
            {
                case ExtendTrimToolEntitySide.Start:
                    // The leftover length below one spacing goes into the start offset: 10 + 45 -
                    // 2 * 20 = 15, so the anchors sit at 15, 35, ... 135 and the end offset of 10
                    // still holds on the new length of 145. For the shortening case it is 10 - 30
                    // + 40 = 20.
                    var newDistanceFromStart = anchorEntity.DistanceFromStart + dLength - extraAnchors * delta;
                    dynamicEntities.Add(
                        anchorEntity.With(
                            anchorCount: newAnchorCount,
                            distanceFromStart: new NonnegativeDouble(newDistanceFromStart, 1e-5)
                        )
                    );
                    break;

                case ExtendTrimToolEntitySide.End:
                    // The start offset is kept, and the end offset becomes whatever remains after
                    // the last anchor: 145 - (10 + 6 * 20) = 15.
                    var newDistanceFromEnd = newLength - (anchorEntity.DistanceFromStart + (newAnchorCount - 1) * delta);
                    dynamicEntities.Add(
                        anchorEntity.With(
                            anchorCount: newAnchorCount,
                            distanceFromEnd: new NonnegativeDouble(newDistanceFromEnd, 1e-5)
                        )
                    );
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(SourceSide), SourceSide, null);
            }

            return dynamicEntities.AsReadOnly();
        }

        /// <summary>
        /// Replaces the line's start with the target point and keeps B, so the line may lengthen or
        /// shorten depending on where the target lies.
        /// </summary>
        private Entity ExtendLineFromStart(LineEntity entity)
        {
            var resultEntity = entity.With(
                geometry: new Line2d(ClosestPointOnDestination ?? IntersectionPoint, entity.B)
            );

            // Anchors are recomputed against resultEntity, because ExtendAnchor compares old and
            // new arc lengths.
            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        /// <summary>
        /// Mirrors ExtendLineFromStart, moving the end and keeping A.
        /// </summary>
        private Entity ExtendLineFromEnd(LineEntity entity)
        {
            var resultEntity = entity.With(
                geometry: new Line2d(entity.A, ClosestPointOnDestination ?? IntersectionPoint)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        /// <summary>
        /// Picks the first split piece with neither endpoint within 1e-5 of the source-side end,
        /// discarding the part between the source end and the cut. Returns null when nothing was
        /// split or when every piece touches that end.
        /// </summary>
        private Entity ChooseBestSplitResult(EntitySplitResult result)
        {
            if (result.Type == EntitySplitResult.SplitType.None) return null;

            return result.Result.FirstOrDefault(
                e => !e.Start.IsWithinCircle(SourceSidePoint, 1e-5) && !e.End.IsWithinCircle(SourceSidePoint, 1e-5)
            );
        }

        private Entity TrimLine(LineEntity entity)
        {
            var ispt = ClosestPointOnDestination ?? IntersectionPoint;
            // The target is turned into a fraction along the line, and the split happens there
            // with a 1e-5 tolerance.
            var tval = entity.FractionOf(ispt);
            var cutResult = entity.Split(new[] { tval }, 1e-5);

            return ChooseBestSplitResult(cutResult);
        }

        /// <summary>
        /// Extend needs SourceSide to be Start or End; any other side, or any other behavior,
        /// reaches the throw.
        /// </summary>
        private Entity GetLineEntity(LineEntity entity)
        {
            switch (Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                    if (SourceSide == ExtendTrimToolEntitySide.Start) return ExtendLineFromStart(entity);
                    if (SourceSide == ExtendTrimToolEntitySide.End) return ExtendLineFromEnd(entity);
                    break;

                case ExtendTrimToolBehavior.Trim:
                    return TrimLine(entity);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Only the first vertex of the poly geometry is replaced; the other vertices are kept.
        /// </summary>
        private Entity ExtendPolyFromStart(PolyEntity entity)
        {
            var resultEntity = entity.With(
                geometry: entity.Geometry.WithStart(ClosestPointOnDestination ?? IntersectionPoint)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        private Entity ExtendPolyFromEnd(PolyEntity entity)
        {
            var resultEntity = entity.With(
                geometry: entity.Geometry.WithEnd(ClosestPointOnDestination ?? IntersectionPoint)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        private Entity TrimPoly(PolyEntity entity)
        {
            // The cut position is the fraction of the poly geometry closest to the target, so a
            // target slightly off the poly still produces a cut.
            var tval = entity.Geometry.ClosestFraction(ClosestPointOnDestination ?? IntersectionPoint);
            var cutResult = entity.Split(new[] { tval });

            return ChooseBestSplitResult(cutResult);
        }

        private Entity GetPolyEntity(PolyEntity entity)
        {
            switch (Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                    if (SourceSide == ExtendTrimToolEntitySide.Start) return ExtendPolyFromStart(entity);
                    if (SourceSide == ExtendTrimToolEntitySide.End) return ExtendPolyFromEnd(entity);
                    break;

                case ExtendTrimToolBehavior.Trim:
                    return TrimPoly(entity);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Maps the source side to the first or last control point, assuming the list is not empty.
        /// </summary>
        private int GetMultiPointIndex(int pointCount)
        {
            switch (SourceSide)
            {
                case ExtendTrimToolEntitySide.Start: return 0;
                case ExtendTrimToolEntitySide.End: return pointCount - 1;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Extends by overwriting the end control point on the source side with the target point,
        /// keeping the other control points and the closed flag. The geometry is rebuilt from the
        /// edited list.
        /// </summary>
        private Entity ExtendSpline(SplineEntity entity)
        {
            var controlPoints = entity.ControlPoints.ToList();
            var pointIndex = GetMultiPointIndex(controlPoints.Count);
            controlPoints[pointIndex] = ClosestPointOnDestination ?? IntersectionPoint;

            var resultEntity = entity.With(
                geometry: new Spline2d(controlPoints, entity.IsClosed)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        /// <summary>
        /// Shared trim for spline, Bezier and Bezier group entities. It splits at the parameter
        /// closest to the target with a 0.001 tolerance. It then drops pieces touching the
        /// source-side end within 0.011, a wider radius than the 1e-5 that ChooseBestSplitResult
        /// uses.
        /// </summary>
        private Entity TrimCurve(CurveEntity entity)
        {
            var tval = entity.Curve.GetClosestTval(ClosestPointOnDestination ?? IntersectionPoint);
            var cutResult = entity.Split(new[] { tval }, 0.001);

            // No split means nothing to trim, so the caller receives null.
            if (cutResult.Type == EntitySplitResult.SplitType.None) return null;

            return cutResult.Result.ToList().FirstOrDefault(
                e2 => !e2.Start.IsWithinCircle(SourceSidePoint, 0.011) && !e2.End.IsWithinCircle(SourceSidePoint, 0.011)
            );
        }

        /// <summary>
        /// Unlike lines and arcs, the extend branch does not check SourceSide here;
        /// GetMultiPointIndex throws for an unknown side.
        /// </summary>
        private Entity GetSplineEntity(SplineEntity entity)
        {
            switch (Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                    return ExtendSpline(entity);

                case ExtendTrimToolBehavior.Trim:
                    return TrimCurve(entity);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same control-point replacement as ExtendSpline, but the geometry is rebuilt as a
        /// Bezier2d with no closed flag.
        /// </summary>
        private Entity ExtendBezier(BezierEntity entity)
        {
            var controlPoints = entity.ControlPoints.ToList();
            var pointIndex = GetMultiPointIndex(controlPoints.Count);
            controlPoints[pointIndex] = ClosestPointOnDestination ?? IntersectionPoint;

            var resultEntity = entity.With(
                geometry: new Bezier2d(controlPoints)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        private Entity GetBezierEntity(BezierEntity entity)
        {
            switch (Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                    return ExtendBezier(entity);

                case ExtendTrimToolBehavior.Trim:
                    return TrimCurve(entity);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Same control-point replacement, applied to the combined control-point list of the group.
        /// </summary>
        private Entity ExtendBezierGroup(BezierGroupEntity entity)
        {
            var controlPoints = entity.ControlPoints.ToList();
            var pointIndex = GetMultiPointIndex(controlPoints.Count);
            controlPoints[pointIndex] = ClosestPointOnDestination ?? IntersectionPoint;

            var resultEntity = entity.With(
                geometry: new BezierGroup2d(controlPoints)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        private Entity GetBezierGroupEntity(BezierGroupEntity entity)
        {
            switch (Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                    return ExtendBezierGroup(entity);

                case ExtendTrimToolBehavior.Trim:
                    return TrimCurve(entity);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The arc is rebuilt through three points: the target point, the existing Middle and the
        /// existing End. The new arc therefore still passes through the old middle point.
        /// </summary>
        private Entity ExtendArcStart(ArcEntity entity)
        {
            var resultEntity = entity.With(
                geometry: new Arc2d(ClosestPointOnDestination ?? IntersectionPoint, entity.Middle, entity.End)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        /// <summary>
        /// Mirrors ExtendArcStart, keeping Start and Middle and ending at the target point.
        /// </summary>
        private Entity ExtendArcEnd(ArcEntity entity)
        {
            var resultEntity = entity.With(
                geometry: new Arc2d(entity.Start, entity.Middle, ClosestPointOnDestination ?? IntersectionPoint)
            );

            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                resultEntity = resultEntity.With(
                    dynamicEntities: ExtendAnchor(entity, resultEntity)
                );
            }

            return resultEntity;
        }

        /// <summary>
        /// Splits at the closest arc parameter with a 0.001 tolerance. It then uses
        /// ChooseBestSplitResult, whose 1e-5 endpoint radius is much tighter than the one used in
        /// TrimCurve.
        /// </summary>
        private Entity TrimArc(ArcEntity entity)
        {
            var ispt = ClosestPointOnDestination ?? IntersectionPoint;
            var tval = entity.Curve.GetClosestTval(ispt);
            var cutResult = entity.Split(new[] { tval }, 0.001);

            return ChooseBestSplitResult(cutResult);
        }

        private Entity GetArcEntity(ArcEntity entity)
        {
            switch (Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                    if (SourceSide == ExtendTrimToolEntitySide.Start) return ExtendArcStart(entity);
                    if (SourceSide == ExtendTrimToolEntitySide.End) return ExtendArcEnd(entity);
                    break;

                case ExtendTrimToolBehavior.Trim:
                    return TrimArc(entity);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Type dispatch in which the first matching case wins. Any other ContinuousEntity type
        /// falls through to null.
        /// </summary>
        private Entity GetNewSourceEntity()
        {
            switch (SourceEntity)
            {
                case LineEntity line:
                    return GetLineEntity(line);

                case PolyEntity poly:
                    return GetPolyEntity(poly);

                case SplineEntity spline:
                    return GetSplineEntity(spline);

                case BezierEntity bezier:
                    return GetBezierEntity(bezier);

                case BezierGroupEntity bezierGroup:
                    return GetBezierGroupEntity(bezierGroup);

                case ArcEntity arc:
                    return GetArcEntity(arc);
            }

            // Null is also what the trim helpers return when no usable piece exists, so callers
            // must treat NewSourceEntity as optional.
            return null;
        }
    }
}
