/*
 * Undo/redo report for moving to the next nest. The constructor looks up both nests in the
 * project's current material template and writes their numbers, names and persistent ids into
 * Details.
 */
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting
{
    public class NextNestReport : OperationReport
    {
        public NextNestReport(PresentationProject project, int previousNumber, int nextNumber) : base(null, null)
        {
            // Numbers are 1-based while GetNest takes a 0-based index, so number 3 reads the nest
            // at index 2. Both nests must exist, since their names are read directly.
            var nextPreviousNest = project.GetNest(project.CurrentMaterialTemplate, previousNumber - 1);
            var nextCurrentNest = project.GetNest(project.CurrentMaterialTemplate, nextNumber - 1);

            Details = $"Previous\n" +
                $"- Number: {previousNumber}\n" +
                $"- Name: {nextPreviousNest.Name}\n" +
                $"- PID: {nextPreviousNest.PersistentId}\n" +
                $"Next\n" +
                $"- Number: {nextNumber}\n" +
                $"- Name: {nextCurrentNest.Name}\n" +
                $"- PID: {nextCurrentNest.PersistentId}";
        }

        public override string Title => Resources.NextNest;

        public override string Description => Resources.ChangedToNextNest;

        public override string ImageName => "RightArrow";

        public override string Details { get; }
    }
}
