/*
 * Holds the shared extend/trim logic for the tool. GetEntity sends an intersection visual to a
 * geometry-specific helper, chosen by the runtime type of its source entity, and those helpers
 * call back here to flip sides, index end points, trim curves and re-space anchors. Each result is
 * a new entity built with With, so the source entity is not changed. The isUsingFurthestDistance
 * flag is passed down every path and switches the reference end from the closest side to the
 * opposite one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
  public static class ExtendTrimHelper
  {
    /// <summary>
    /// Callers use this to decide whether to use the raw intersection point or to snap it onto the
    /// destination entity first.
    /// </summary>
    public static bool IsRayPoint(ExtendTrimIntersectionPointVisual visual)
    {
      return visual.Behavior == ExtendTrimToolBehavior.ExtendToRay
        || visual.Behavior == ExtendTrimToolBehavior.TrimToRay;
    }

    /// <summary>
    /// Any value that is not Start, End included, maps to Start.
    /// </summary>
    public static ExtendTrimToolEntitySide GetOtherSourceSide(ExtendTrimToolEntitySide side)
    {
      return side == ExtendTrimToolEntitySide.Start
        ? ExtendTrimToolEntitySide.End
        : ExtendTrimToolEntitySide.Start;
    }

    /// <summary>
    /// Maps a side to the first or last index of a point list; for example, End with 4 control
    /// points gives index 3.
    /// </summary>
    public static int GetMultiPointIndex(ExtendTrimToolEntitySide side, int pointCount)
    {
      switch (side)
      {
        case ExtendTrimToolEntitySide.Start:
          return 0;

        case ExtendTrimToolEntitySide.End:
          return pointCount - 1;

        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Splits the curve at the parameter nearest the cut point and returns the piece that touches
    /// neither reference end, or null when nothing splits or no piece qualifies.
    /// </summary>
    public static Entity GetTrimmedCurveEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
    {
      var sourceEntity = (CurveEntity)visual.SourceEntity;

      // Ray behaviors cut at the raw point; the others first snap the point onto the destination
      // entity, and only then convert it to a parameter on the source curve.
      var tval = sourceEntity.Curve
        .GetClosestTval(IsRayPoint(visual) ? visual.Point : visual.DestinationEntity.ClosestCurvePoint(visual.Point));

      var splitResult = sourceEntity.Split(new[] { tval }, tolerance: 0.001);
      if (splitResult.Type == EntitySplitResult.SplitType.None)
      {
        return null;
      }

      var subentities = splitResult.Result.ToList();
      // Example: with ClosestSourceSide Start, a two-piece split has one piece touching Start and
      // one touching End, and the filter below returns the End piece.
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

      return subentities.FirstOrDefault(e =>
        !e.Start.IsWithinCircle(sourceSidePoint, 0.001)
        && !e.End.IsWithinCircle(sourceSidePoint, 0.001));
    }

    /// <summary>
    /// Rebuilds the dynamic-entity list so that the first Anchor keeps its spacing on newEntity.
    /// Other dynamic entities are kept, and the replaced anchor moves to the end of the list. When
    /// there is no Anchor, the list comes back unchanged.
    /// </summary>
    public static ReadOnlyCollection<DynamicEntity> ExtendAnchor(ContinuousEntity sourceEntity, ExtendTrimToolEntitySide sourceSide, ContinuousEntity newEntity)
    {
      var anchors = sourceEntity.DynamicEntities.ToList();

      var anchor = anchors.FirstOrDefault(e => e is Anchor) as Anchor;
      if (anchor == null)
      {
        return anchors.AsReadOnly();
      }

      anchors.Remove(anchor);

      // A single anchor has no spacing, and the formula below would divide by zero. Only its start
      // offset changes, and only when Start moved: offset 3 with a length change from 10 to 12
      // gives 5.
      if (anchor.Count == 1)
      {
        var distanceFromStart = sourceSide == ExtendTrimToolEntitySide.Start
          ? anchor.DistanceFromStart + newEntity.GetArcLength() - sourceEntity.GetArcLength()
          : anchor.DistanceFromStart;

        anchors.Add(anchor.With(
          distanceFromStart: new NonnegativeDouble(distanceFromStart)));

        return anchors.AsReadOnly();
      }

      var length = sourceEntity.GetArcLength();
      var newLength = newEntity.GetArcLength();
      var lengthDifference = newLength - length;

      // Example: count 5, length 10 and offsets of 1 give spacing 2. A new length of 15 adds
      // floor(5/2) = 2 spaces, for a count of 7; a new length of 7 gives floor(-1.5) = -2, for a
      // count of 3.
      var spacing = (length - anchor.DistanceFromStart - anchor.DistanceFromEnd) / (anchor.Count - 1);

      var spacesToAdd = (int)Math.Floor(lengthDifference / spacing);

      var finalCount = anchor.Count + spacesToAdd;

      switch (sourceSide)
      {
        case ExtendTrimToolEntitySide.Start:

          // Length that does not fill a whole space goes into the start offset: 1 + 5 - 4 = 2 in
          // the example above.
          var finalDistanceFromStart = anchor.DistanceFromStart + lengthDifference - (spacesToAdd * spacing);

          anchors.Add(anchor.With(
            anchorCount: finalCount,
            distanceFromStart: new NonnegativeDouble(finalDistanceFromStart)));
          break;

        case ExtendTrimToolEntitySide.End:

          // Keeps the start offset and lays out the anchors from there, leaving the remainder at
          // the end: 15 - (1 + 6 * 2) = 2.
          var finalDistanceFromEnd = newLength - (anchor.DistanceFromStart + ((finalCount - 1) * spacing));

          anchors.Add(anchor.With(
            anchorCount: finalCount,
            distanceFromEnd: new NonnegativeDouble(finalDistanceFromEnd)));
          break;

        default:
          throw new ArgumentOutOfRangeException(nameof(sourceSide), sourceSide, null);
      }

      return anchors.AsReadOnly();
    }

    /// <summary>
    /// Types not listed give null instead of a generated entity.
    /// </summary>
    public static Entity GetEntity(ExtendTrimIntersectionPointVisual visual, bool isUsingFurthestDistance)
    {
      switch (visual.SourceEntity)
      {
        case ArcEntity _:
          return ExtendTrimHelperForArc.GetEntity(visual, isUsingFurthestDistance);

        case BezierEntity _:
          return ExtendTrimHelperForBezier.GetEntity(visual, isUsingFurthestDistance);

        case BezierGroupEntity _:
          return ExtendTrimHelperForBezierGroup.GetEntity(visual, isUsingFurthestDistance);

        case LineEntity _:
          return ExtendTrimHelperForLine.GetEntity(visual, isUsingFurthestDistance);

        case PolyEntity _:
          return ExtendTrimHelperForPoly.GetEntity(visual, isUsingFurthestDistance);

        case SplineEntity _:
          return ExtendTrimHelperForSpline.GetEntity(visual, isUsingFurthestDistance);

        default:
          return null;
      }
    }
  }

  /// <summary>
  /// Immutable tool settings: the extend, extend-to-ray, trim, trim-to-ray and direction-inversion
  /// permissions, plus four brush indices.
  /// </summary>
  public class ExtendTrimIntersectionParameters
  {
    public ExtendTrimIntersectionParameters(
      bool isExtendingAllowed,
      bool isExtendingToRayAllowed,
      bool isTrimmingAllowed,
      bool isTrimmingToRayAllowed,
      bool isDirectionInvertingAllowed,
      int backgroundBrushIndex,
      int fillBrushIndex,
      int strokeBrushIndex,
      int disabledBrushIndex)
    {
      IsExtendingAllowed = isExtendingAllowed;
      IsExtendingToRayAllowed = isExtendingToRayAllowed;
      IsTrimmingAllowed = isTrimmingAllowed;
      IsTrimmingToRayAllowed = isTrimmingToRayAllowed;
      IsDirectionInvertingAllowed = isDirectionInvertingAllowed;
      BackgroundBrushIndex = backgroundBrushIndex;
      FillBrushIndex = fillBrushIndex;
      StrokeBrushIndex = strokeBrushIndex;
      DisabledBrushIndex = disabledBrushIndex;
    }

    public bool IsExtendingAllowed { get; }
    public bool IsExtendingToRayAllowed { get; }
    public bool IsTrimmingAllowed { get; }
    public bool IsTrimmingToRayAllowed { get; }
    public bool IsDirectionInvertingAllowed { get; }
    public int BackgroundBrushIndex { get; }
    public int FillBrushIndex { get; }
    public int StrokeBrushIndex { get; }
    public int DisabledBrushIndex { get; }
  }
}
