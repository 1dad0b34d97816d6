using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting
{
    /// <summary>
    /// Undo/redo report for moving back to the previous nest. Details lists the number, name and
    /// persistent id of both nests, read from the current material template.
    /// </summary>
    public class PreviousNestReport : OperationReport
    {
        public PreviousNestReport(PresentationProject project, int previousNumber, int nextNumber) : base(null, null)
        {
            // Both numbers are 1-based and each is turned into a 0-based index; number 1 reads
            // index 0.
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

        public override string Title => Resources.PreviousNest;

        public override string Description => Resources.ChangedToPreviousNest;

        public override string ImageName => "LeftArrow";

        public override string Details { get; }
    }
}
