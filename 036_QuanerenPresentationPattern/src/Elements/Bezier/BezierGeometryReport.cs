/*
 * An undo/redo report for Bezier geometry edits with a fixed title, description and image key.
 * Each constructor sets Details once, and it cannot change afterward.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    public class BezierGeometryReport : OperationReport
    {
        public BezierGeometryReport(BezierEntity oldEntity, BezierEntity newEntity)
        {
            // For a single edit, lists the old entity and then the new one, each with its id,
            // endpoints and handles at three decimals, separated by a blank line.
            Details = $"{oldEntity.PersistentId}:\n" +
                      $"Start: {oldEntity.Start:F3}\n" +
                      $"Start Handle: {oldEntity.Geometry.StartHandle:F3}\n" +
                      $"End: {oldEntity.End:F3}\n" +
                      $"End Handle: {oldEntity.Geometry.EndHandle:F3}\n\n" +
                      $"{newEntity.PersistentId}:\n" +
                      $"Start: {newEntity.Start:F3}\n" +
                      $"Start Handle: {newEntity.Geometry.StartHandle:F3}\n" +
                      $"End: {newEntity.End:F3}\n" +
                      $"End Handle: {newEntity.Geometry.EndHandle:F3}";
        }

        public BezierGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
        {
            // For multi-entity edits, only the identification list is built; the shared helper
            // gets an empty prefix.
            Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities);
        }

        public override string Title => Resources.ChangeBezierGeometryUndoTitle;

        public override string Description => Resources.ChangeBezierGeometryUndoDescription;

        public override string ImageName => "Bezier";

        public override string Details { get; }
    }
}
