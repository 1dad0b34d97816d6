/*
 * Extends a Bezier by replacing its first or last control point, and trims it through the shared
 * curve-trimming path in ExtendTrimHelper. After an extension, any Anchor is re-spaced for the new
 * length.
 */
using System;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
  internal static class ExtendTrimHelperForBezier
  {
    private static Entity GetExtendedEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
    {
      var sourceEntity = (BezierEntity)visual.SourceEntity;

      var points = sourceEntity.ControlPoints.ToList();

      var closestSide = visual.ClosestSourceSide;
      if (isUsingFurthestDistance)
      {
        closestSide = ExtendTrimHelper.GetOtherSourceSide(closestSide);
      }

      var pointIndex = ExtendTrimHelper.GetMultiPointIndex(closestSide, points.Count);

      // Ray behaviors put the end exactly on the intersection point; the others snap it onto the
      // destination entity. Interior control points stay as they are.
      points[pointIndex] = ExtendTrimHelper.IsRayPoint(visual)
        ? visual.Point
        : visual.DestinationEntity.ClosestCurvePoint(visual.Point);

      var generatedEntity = sourceEntity.With(
        geometry: new Bezier2d(points));

      if (sourceEntity.DynamicEntities.Any(e => e is Anchor))
      {
        // Passes the side that was actually moved, possibly flipped, so the anchor adjustment
        // happens at that end.
        generatedEntity = generatedEntity.With(dynamicEntities: ExtendTrimHelper.ExtendAnchor(sourceEntity, closestSide, generatedEntity));
      }

      return generatedEntity;
    }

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
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
