/*
 * Undo/redo report for switching the current nest. The constructor fixes Details at creation as
 * two blocks, Current and Destination, each holding the nest's name and persistent id.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting
{
    public class ChangeCurrentNestReport : OperationReport
    {
        public ChangeCurrentNestReport(Nest currentNest, Nest destinationNest) : base(null, null)
        {
            // Both nests must be non-null, since their members are read directly.
            Details = $"Current\n- Name: {currentNest.Name}\n- PID: {currentNest.PersistentId}\n" +
                $"Destination\n- Name: {destinationNest.Name}\n- PID: {destinationNest.PersistentId}";
        }

        public override string Title => Resources.ChangeCurrentNest;

        public override string Description => Resources.ChangedCurrentNest;

        public override string ImageName => "UpArrow";

        public override string Details { get; }
    }
}
