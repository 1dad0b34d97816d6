/*
 * Builds the result of an extend or trim on a Bezier group entity, routing by behavior as the arc
 * helper does: trim cases go to ExtendTrimHelper.GetTrimmedCurveEntity and extend cases go to
 * GetExtendedEntity. To extend, it replaces one control point with the target point and rebuilds
 * the group. ExtendTrimHelper.GetMultiPointIndex chooses that point from the selected side and the
 * point count.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    internal static class ExtendTrimHelperForBezierGroup
    {
        private static Entity GetExtendedEntity(ExtendTrimIntersectionPointVisual visual,
            bool isUsingFurthestDistance)
        {
            BezierGroupEntity entity = (BezierGroupEntity)visual.SourceEntity;
            // ToList copies the points into a new list, so the assignment below changes only this
            // copy and not the source entity's points.
            List<Point2d> controlPoints = entity.ControlPoints.ToList();
            ExtendTrimToolEntitySide selectedSide = visual.ClosestSourceSide;

            if (isUsingFurthestDistance)
            {
                selectedSide = ExtendTrimHelper.GetOtherSourceSide(selectedSide);
            }

            int multiPointIndex = ExtendTrimHelper.GetMultiPointIndex(selectedSide, controlPoints.Count);

            // Every other control point keeps its value. The replaced point takes either the ray
            // point or its projection onto the destination curve.
            controlPoints[multiPointIndex] = ExtendTrimHelper.IsRayPoint(visual) ? visual.Point : visual.DestinationEntity.ClosestCurvePoint(visual.Point);

            BezierGroupEntity extendedEntity = entity.With(null, null,
                new BezierGroup2d(controlPoints), null, null, null);

            // As with the arc, anchors are rebuilt from the original entity and the extended one,
            // after the curve has changed.
            if (entity.DynamicEntities.Any(e => e is Anchor))
            {
                extendedEntity = extendedEntity.With(null, null, null, null, null,
                    ExtendTrimHelper.ExtendAnchor(entity, selectedSide, extendedEntity));
            }

            return extendedEntity;
        }

        public static Entity GetEntity(ExtendTrimIntersectionPointVisual visual,
            bool isUsingFurthestDistance)
        {
            switch (visual.Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                case ExtendTrimToolBehavior.ExtendToRay:
                {
                    return ExtendTrimHelperForBezierGroup.GetExtendedEntity(visual, isUsingFurthestDistance);
                }
                case ExtendTrimToolBehavior.Trim:
                case ExtendTrimToolBehavior.TrimToRay:
                {
                    return ExtendTrimHelper.GetTrimmedCurveEntity(visual, isUsingFurthestDistance);
                }
                default:
                {
                    throw new System.ArgumentOutOfRangeException();
                }
            }
        }
    }
}
