/*
 * Builds the result of an extend or trim on an arc entity from an
 * ExtendTrimIntersectionPointVisual. GetEntity chooses by behavior. Trim cases go to the shared
 * ExtendTrimHelper.GetTrimmedCurveEntity, and extend cases go to GetExtendedEntity.
 * GetExtendedEntity picks the arc end, works out the target point and redraws the arc through the
 * new end. When the arc carries anchors, it also rebuilds the arc with anchors from
 * ExtendTrimHelper.ExtendAnchor.
 */
using System;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    internal static class ExtendTrimHelperForArc
    {
        /// <summary>
        /// Replaces one end of the three-point arc with point and keeps Middle and the other end,
        /// so the new arc passes through the new end and the old middle point. Any side other than
        /// Start or End throws ArgumentOutOfRangeException.
        /// </summary>
        private static Quaneren.Core.Entities.ArcEntity GetExtendedEntityFromSide(Quaneren.Core.Entities.ArcEntity entity, Quaneren.Core.Geometry.Point2d point, ExtendTrimToolEntitySide side)
        {
            switch (side)
            {
                case ExtendTrimToolEntitySide.Start:
                    return entity.With(null, null, new Quaneren.Core.Geometry.Arc2d(point, entity.Middle, entity.End), null, null, null);

                case ExtendTrimToolEntitySide.End:
                    return entity.With(null, null, new Quaneren.Core.Geometry.Arc2d(entity.Start, entity.Middle, point), null, null, null);

                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        private static Entity GetExtendedEntity(ExtendTrimIntersectionPointVisual visual,
            bool isUsingFurthestDistance)
        {
            // The cast throws InvalidCastException when the source entity is not an ArcEntity.
            ArcEntity entity = (ArcEntity)visual.SourceEntity;
            ExtendTrimToolEntitySide selectedSide = visual.ClosestSourceSide;

            // With isUsingFurthestDistance set, the end opposite ClosestSourceSide is moved
            // instead.
            if (isUsingFurthestDistance)
            {
                selectedSide = ExtendTrimHelper.GetOtherSourceSide(selectedSide);
            }

            // A ray point is used as it is. Otherwise the point is projected onto the destination
            // entity's curve with ClosestCurvePoint.
            Point2d pointToClamp = ExtendTrimHelper.IsRayPoint(visual) ? visual.Point : visual.DestinationEntity.ClosestCurvePoint(visual.Point);

            ArcEntity extendedEntity = ExtendTrimHelperForArc.GetExtendedEntityFromSide(entity, pointToClamp, selectedSide);

            // Anchors are tested on the original entity but rebuilt from both it and the extended
            // arc, so this step has to come after the arc change.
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
            // Extend and ExtendToRay both move an end point, while Trim and TrimToRay share the
            // common curve trimming.
            switch (visual.Behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                case ExtendTrimToolBehavior.ExtendToRay:
                {
                    return ExtendTrimHelperForArc.GetExtendedEntity(visual, isUsingFurthestDistance);
                }
                case ExtendTrimToolBehavior.Trim:
                case ExtendTrimToolBehavior.TrimToRay:
                {
                    return ExtendTrimHelper.GetTrimmedCurveEntity(visual, isUsingFurthestDistance);
                }
                // Any behavior other than the four listed throws ArgumentOutOfRangeException.
                default:
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
