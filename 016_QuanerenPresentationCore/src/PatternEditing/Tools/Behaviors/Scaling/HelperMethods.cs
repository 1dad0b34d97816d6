/*
 * Finds the selected entities whose endpoints touch a given handle, and builds a copy of an entity
 * that has been stretched and turned about one fixed end.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors.Scaling
{
  using Quaneren.Core.Entities;
  using Quaneren.Core.Geometry;
  using Quaneren.Presentation.Core.PatternEditing.DataSources;
  using Quaneren.Presentation.Core.VisualModel;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;

  public static class HelperMethods
  {
    /// <summary>
    /// Scans every selected interactable, including the handle's own visual, and yields one source
    /// for each endpoint within 0.011 of the handle's point. A visual whose two ends touch can
    /// therefore yield two sources. Visuals whose start and end lie within 0.001 of each other are
    /// skipped.
    /// </summary>
    public static IEnumerable<ContinuousHandleSource> GetJoinedSources(
      IToolHost host,
      GeometryHandle handle)
    {
      foreach (var visual in host.Visuals.SelectedInteractable)
      {
        var sourceHandle = visual.Handles.FirstOrDefault(h => h.PointType == GeometryPointType.Start);
        var eHandle = visual.Handles.LastOrDefault(h => h.PointType == GeometryPointType.End);

        if (sourceHandle != null && eHandle != null)
        {
          if (sourceHandle.Point.IsWithinCircle(eHandle.Point, 0.001))
          {
            continue;
          }
        }

        if (sourceHandle != null)
        {
          if (sourceHandle.Point.IsWithinCircle(handle.Point, 0.011))
          {
            yield return new ContinuousHandleSource(visual, sourceHandle);
          }
        }

        if (eHandle != null)
        {
          if (eHandle.Point.IsWithinCircle(handle.Point, 0.011))
          {
            yield return new ContinuousHandleSource(visual, eHandle);
          }
        }
      }
    }

    /// <summary>
    /// The end opposite the handle stays fixed, and the handle end moves by the displacement.
    /// Example: Start (0,0), End (10,0), End handle, displacement (0,10). The handle point is
    /// (10,10) and the base is (0,0). The scale is √200/10 ≈ 1.414, and the turn is from direction
    /// (1,0) to (1,1), which is 45 degrees.
    /// </summary>
    public static Entity MakeScaledEntity(
      ContinuousEntity entity,
      GeometryHandle handle,
      Point2d displacement)
    {
      if (entity is RectangleEntity)
      {
        // Rectangles are returned as the same instance, unscaled.
        return entity;
      }

      var handlePoint = handle.Point + displacement;
      var basept = handle.PointType == GeometryPointType.Start ? entity.End : entity.Start;
      var initialDistance = (entity.End - entity.Start).Abs();
      var scaleFactor = (handlePoint - basept).Abs() / initialDistance;
      var initialAngle = handle.PointType == GeometryPointType.Start ? (entity.Start - entity.End).Angle : (entity.End - entity.Start).Angle;
      var deltaAngle = (handlePoint - basept).Angle - initialAngle;
      var transform = new Transform2d();

      // The fixed endpoint is moved to the origin, scaled and rotated there, then moved back, so
      // it stays in place while the other end reaches the handle point.
      transform.Translate(-basept);
      transform.Scale(scaleFactor);
      transform.Rotate(deltaAngle);
      transform.Translate(basept);

      // The transform is applied to a clone, so the entity passed in stays unchanged.
      var clone = entity.Clone();

      clone.Transform(transform);

      return clone;
    }
  }
}
