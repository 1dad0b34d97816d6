/*
 * Builds the undo/redo entry for an ellipse geometry change, with a fixed title, description and
 * image and a Details text chosen by the constructor used.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    public class EllipseGeometryReport : OperationReport
    {
        public EllipseGeometryReport(EllipseEntity oldEntity, EllipseEntity newEntity)
            : base(null, null)
        {
            // Lists identifier, center, A, B and rotation for the old entity, then the new one,
            // each number to three decimals (an A of 2.5 prints as 2.500). A blank line separates
            // the two blocks.
            Details = $"{oldEntity.PersistentId}:\n" +
                      $"Center: {oldEntity.Center:F3}\n" +
                      $"A: {oldEntity.A:F3}\n" +
                      $"B: {oldEntity.B:F3}\n" +
                      $"Rotation: {oldEntity.Rotation:F3}\n\n" +
                      $"{newEntity.PersistentId}:\n" +
                      $"Center: {newEntity.Center:F3}\n" +
                      $"A: {newEntity.A:F3}\n" +
                      $"B: {newEntity.B:F3}\n" +
                      $"Rotation: {newEntity.Rotation:F3}";
        }

        public EllipseGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            // For multi-entity edits only identifications are listed, built by
            // EntityReportHelpers.
            Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities, null, null);
        }

        public override string Title => Resources.ChangeEllipseGeometryUndoTitle;

        public override string Description => Resources.ChangeEllipseGeometryUndoDescription;

        public override string ImageName => "Ellipse";

        public override string Details { get; }
    }
}
