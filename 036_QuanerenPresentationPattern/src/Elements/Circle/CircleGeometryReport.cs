/*
 * Builds the undo/redo entry for a circle geometry edit, with a fixed title, description and image
 * and a details text. One constructor describes a single old circle and its replacement field by
 * field. The other passes whole old and new entity sets to EntityReportHelpers, which builds an
 * identification list from them.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    public class CircleGeometryReport : Quaneren.Presentation.Core.UndoRedo.OperationReport
    {
        public CircleGeometryReport(CircleEntity oldEntity, CurveEntity newEntity)
            : base(null, null)
        {
            // The replacement may be a circle or, after a sweep change, an arc, which adds a start
            // angle line. Any other curve type contributes an empty block.
            var newEntityAppendix = newEntity switch
            {
                CircleEntity newCircle => $"{newCircle.PersistentId}:\n" +
                                          $"Center: {newCircle.Center:F3}\n" +
                                          $"Sweep Angle: {newCircle.Geometry.Sweep:F3}\n" +
                                          $"Radius: {newCircle.Radius:F3}",
                ArcEntity newArc => $"{newArc.PersistentId}:\n" +
                                    $"Center: {newArc.Center:F3}\n" +
                                    $"Start Angle: {newArc.StartAngle:F3}\n" +
                                    $"Sweep Angle: {newArc.SweepAngle:F3}\n" +
                                    $"Radius: {newArc.Radius:F3}",
                _ => ""
            };

            // The old values come first, and a blank line separates them from the new entity's
            // block. Every number is printed as fixed-point with three decimals (F3).
            Details = $"{oldEntity.PersistentId}:\n" +
                      $"Center: {oldEntity.Center:F3}\n" +
                      $"Sweep Angle: {oldEntity.Geometry.Sweep:F3}\n" +
                      $"Radius: {oldEntity.Radius:F3}\n\n" + newEntityAppendix;
        }

        public CircleGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities);
        }

        public override string Title => Resources.ChangeCircleGeometryUndoTitle;
        public override string Description => Resources.ChangeCircleGeometryUndoDescription;
        public override string ImageName => "Circle";
        public override string Details { get; }
    }
}
