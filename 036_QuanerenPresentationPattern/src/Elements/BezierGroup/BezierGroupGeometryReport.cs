/*
 * Undo/redo report for a change of Bezier group geometry. It shows a fixed title, description and
 * image, and its details list the start and end of the old and new entities.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public class BezierGroupGeometryReport : OperationReport
    {
        public BezierGroupGeometryReport(BezierGroupEntity oldEntity, BezierGroupEntity newEntity) : base()
        {
            // Details is built once, here: each entity's PersistentId followed by its Start and
            // End in F3 format, old entity first, then new.
            Details = $"{oldEntity.PersistentId}:\n" +
                      $"Start: {oldEntity.Start:F3}\n" +
                      $"End: {oldEntity.End:F3}\n" +
                      $"{newEntity.PersistentId}:\n" +
                      $"Start: {newEntity.Start:F3}\n" +
                      $"End: {newEntity.End:F3}\n";
        }
        public override string Title => Properties.Resources.ChangeBezierGeometryUndoTitle;

        public override string Description => Properties.Resources.ChangeBezierGeometryUndoDescription;

        public override string ImageName => "Bezier";

        /// <summary>
        /// A get-only override, assigned only in the constructor above.
        /// </summary>
        public override string Details { get; }
    }
}
