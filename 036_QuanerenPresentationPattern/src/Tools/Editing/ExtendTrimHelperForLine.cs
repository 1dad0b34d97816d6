/*
 * Extends or trims a straight line entity. Extending replaces endpoint A or B with the raw
 * intersection point under both extend behaviors, with no projection onto the destination, and
 * then re-spaces any Anchor for the new length. Trimming splits the line at the point's fraction
 * along it and keeps the piece that touches neither reference end. GetEntity is the only entry
 * point and routes by behavior.
 */
using System;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
  internal static class ExtendTrimHelperForLine
  {
    /// <summary>
    /// Start replaces A and End replaces B, so the line keeps its direction.
    /// </summary>
    private static LineEntity GetExtendedEntityFromSide(LineEntity entity, Point2d point, ExtendTrimToolEntitySide side)
    {
      switch (side)
      {
        case ExtendTrimToolEntitySide.Start:
          return entity.With(geometry: new Line2d(point, entity.B));

        case ExtendTrimToolEntitySide.End:
          return entity.With(geometry: new Line2d(entity.A, point));

        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private static Entity GetExtendedEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
    {
      var sourceEntity = (LineEntity)visual.SourceEntity;
      var closestSide = visual.ClosestSourceSide;
      if (isUsingFurthestDistance)
      {
        closestSide = ExtendTrimHelper.GetOtherSourceSide(closestSide);
      }

      var generatedEntity = GetExtendedEntityFromSide(sourceEntity, visual.Point, closestSide);

      if (sourceEntity.DynamicEntities.Any(e => e is Anchor))
      {
        generatedEntity = generatedEntity.With(dynamicEntities: ExtendTrimHelper.ExtendAnchor(sourceEntity, closestSide, generatedEntity));
      }

      return generatedEntity;
    }

    private static Entity GetTrimmedEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
    {
      var sourceEntity = (LineEntity)visual.SourceEntity;

      // Converts the intersection point to a fraction along the line for Split; a split result of
      // type None means there is nothing to trim, and null is returned.
      var fraction = sourceEntity.FractionOf(visual.Point);
      var splitResult = sourceEntity.Split(new[] { fraction }, tolerance: 0.001);
      if (splitResult.Type == EntitySplitResult.SplitType.None)
      {
        return null;
      }

      // Example: with ClosestSourceSide Start, a two-piece split skips the piece touching Start
      // and returns the End piece; when isUsingFurthestDistance is set, the roles swap.
      var sourceSidePoint = visual.ClosestSourceSide == ExtendTrimToolEntitySide.Start
        ? sourceEntity.Start
        : sourceEntity.End;

      // For some reason, due to AP-3755, changing the point to the opposite one is
      // is the easiest way to always get the right entity to skip one.
      if (isUsingFurthestDistance)
      {
        sourceSidePoint = visual.ClosestSourceSide == ExtendTrimToolEntitySide.Start
        ? sourceEntity.End
        : sourceEntity.Start;
      }

      // Null is also returned when every piece touches the reference point within 0.001.
      return splitResult.Result.FirstOrDefault(e =>
        !e.Start.IsWithinCircle(sourceSidePoint, 0.001)
        && !e.End.IsWithinCircle(sourceSidePoint, 0.001));
    }

    /// <summary>
    /// Extend and ExtendToRay share one path, and so do Trim and TrimToRay; any other behavior
    /// throws.
    /// </summary>
    public static Entity GetEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
    {
      switch (visual.Behavior)
      {
        case ExtendTrimToolBehavior.Extend:
        case ExtendTrimToolBehavior.ExtendToRay:
          return GetExtendedEntity(visual, isUsingFurthestDistance);
        case ExtendTrimToolBehavior.Trim:
        case ExtendTrimToolBehavior.TrimToRay:
          return GetTrimmedEntity(visual, isUsingFurthestDistance);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
