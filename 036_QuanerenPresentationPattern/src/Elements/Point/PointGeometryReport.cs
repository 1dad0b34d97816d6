/*
 * Undo/redo report for point geometry edits. Title, description and image come from fixed
 * resources, and the Details text is built once in a constructor.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    public class PointGeometryReport : OperationReport
    {
        public PointGeometryReport(PointEntity oldEntity, PointEntity newEntity)
            : base(null, null)
        {
            // There is one block per entity: the id, then the label, center, radius and rotation.
            // Numbers use the F3 format, so a radius of 2.5 shows as 2.500. A blank line separates
            // the old block from the new one.
            Details =
                $"{oldEntity.PersistentId}:\n" +
                $"Label: {oldEntity.Label}\n" +
                $"Center: {oldEntity.Center:F3}\n" +
                $"Radius: {oldEntity.Radius:F3}\n" +
                $"Rotation: {oldEntity.Rotation:F3}\n\n" +
                $"{newEntity.PersistentId}:\n" +
                $"Label: {newEntity.Label}\n" +
                $"Center: {newEntity.Center:F3}\n" +
                $"Radius: {newEntity.Radius:F3}\n" +
                $"Rotation: {newEntity.Rotation:F3}";
        }

        public PointGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
            : base(null, null)
        {
            // The multi-entity form passes an empty prefix and lets the helper list the old and
            // new entity identities.
            Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities);
        }

        public override string Title => Resources.ChangePointGeometryUndoTitle;

        public override string Description => Resources.ChangePointGeometryUndoDescription;

        public override string ImageName => "Points";

        public override string Details { get; }
    }
}
