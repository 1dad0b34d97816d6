/*
 * Describes one candidate intersection offered by the extend/trim tool: the behavior, the entity
 * being changed, the entity it meets, the point, and the render descriptions that draw it. The
 * constructor works out which end of the source lies nearer the point. The helpers read that side
 * to choose the end to move or the piece to drop. GeneratedEntity and IsVisible are the only
 * members that can be set after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
  public class ExtendTrimIntersectionPointVisual
  {
    public ExtendTrimIntersectionPointVisual(
      ExtendTrimToolBehavior behavior,
      ContinuousEntity sourceEntity,
      ContinuousEntity destinationEntity,
      IntersectionCode code,
      Point2d point,
      IEnumerable<RenderDescription> renderDescriptions,
      bool isInteractive = true,
      ExtendTrimToolEntitySide? sourceSideOverride = null)
    {
      Behavior = behavior;
      SourceEntity = sourceEntity;
      DestinationEntity = destinationEntity;
      Code = code;
      Point = point;
      // Copies the descriptions into a new read-only list, so the caller's sequence is enumerated
      // once, here.
      RenderDescriptions = renderDescriptions.ToList().AsReadOnly();
      var distToStart = SourceEntity.Start.DistanceTo(point);
      var distToEnd = SourceEntity.End.DistanceTo(point);

      // Distances are straight lines from each endpoint to the point, not lengths along the curve.
      // A tie goes to End because the comparison is strict, and a sourceSideOverride, when given,
      // skips the comparison.
      ClosestSourceSide = sourceSideOverride ?? (distToStart < distToEnd ? ExtendTrimToolEntitySide.Start : ExtendTrimToolEntitySide.End);

      ClosestSourceLength = ClosestSourceSide == ExtendTrimToolEntitySide.Start
      ? distToStart
      : distToEnd;

      FurthestSourceSide = ClosestSourceSide == ExtendTrimToolEntitySide.Start
        ? ExtendTrimToolEntitySide.End
        : ExtendTrimToolEntitySide.Start;

      FurthestSourceLength = ClosestSourceSide == ExtendTrimToolEntitySide.Start
        ? distToEnd
        : distToStart;
      IsInteractive = isInteractive;
    }
    public ExtendTrimToolBehavior Behavior { get; }

    public ContinuousEntity SourceEntity { get; }

    public ContinuousEntity DestinationEntity { get; }

    public Entity GeneratedEntity { get; set; }

    public IntersectionCode Code { get; }

    /// <summary>
    /// Intersection point
    /// </summary>
    public Point2d Point { get; }

    public ReadOnlyCollection<RenderDescription> RenderDescriptions { get; }

    public ExtendTrimToolEntitySide ClosestSourceSide { get; }

    public double ClosestSourceLength { get; }

    public ExtendTrimToolEntitySide FurthestSourceSide { get; }

    public double FurthestSourceLength { get; }

    public bool IsInteractive { get; }

    private bool _isVisible = true;
    public bool IsVisible
    {
      get => _isVisible;
      set
      {
        _isVisible = value;
        // Pushes the flag to every render description, so the drawn markers follow this visual's
        // visibility.
        RenderDescriptions.ForEach(d => d.IsVisible = value);
      }
    }
  }
}
