/*
 * Builds the edited entity for a spline under the extend/trim tool. Extend behaviors replace one
 * end control point with the intersection, rebuild the spline with the same closed flag, and
 * recompute anchors when there are any. Trim behaviors hand off to the shared curve trimming
 * helper.
 */
using System;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    internal static class ExtendTrimHelperForSpline
    {
        public static Entity GetEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
        {
            switch (visual.Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                case ExtendTrimToolBehavior.ExtendToRay:
                    return GetExtendedEntity(visual, isUsingFurthestDistance);
                case ExtendTrimToolBehavior.Trim:
                case ExtendTrimToolBehavior.TrimToRay:
                    return ExtendTrimHelper.GetTrimmedCurveEntity(visual, isUsingFurthestDistance);
                default:
                    // Any behavior value not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static Entity GetExtendedEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
        {
            // The cast throws if the source entity is not a SplineEntity.
            var splineEntity = (SplineEntity)visual.SourceEntity;

            // Copying into a new list lets one point be replaced without altering the original
            // entity.
            var controlPoints = splineEntity.ControlPoints.ToList();
            var closestSide = visual.ClosestSourceSide;

            if (isUsingFurthestDistance)
            {
                // Using the furthest distance moves the edit to the opposite end.
                closestSide = ExtendTrimHelper.GetOtherSourceSide(closestSide);
            }

            var index = ExtendTrimHelper.GetMultiPointIndex(closestSide, controlPoints.Count);

            // A ray point is used as-is; otherwise the point is snapped onto the destination
            // entity's curve.
            controlPoints[index] = ExtendTrimHelper.IsRayPoint(visual)
                ? visual.Point
                : visual.DestinationEntity.ClosestCurvePoint(visual.Point);

            var newSplineEntity = splineEntity.With(
                geometry: new Spline2d(controlPoints, splineEntity.IsClosed));

            // Anchors are recomputed only when the original spline carries at least one.
            if (splineEntity.DynamicEntities.Any(e => e is Anchor))
            {
                newSplineEntity = newSplineEntity.With(
                    dynamicEntities: ExtendTrimHelper.ExtendAnchor(splineEntity, closestSide, newSplineEntity));
            }

            return newSplineEntity;
        }
    }
}
