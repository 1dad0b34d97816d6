/*
 * Builds the undo history report for a pattern edit, with a fixed title, description and image
 * name, and a details text built once at construction.
 */
using System.Linq;

using Quaneren.Core;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;

using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions
{
    public class EditPatternReport : OperationReport
    {
        public EditPatternReport(Manager undoManager, Pattern oldPattern, Pattern newPattern)
            : base (null, null)
        {
            // Details lists each pattern's persistent ID in upper case with its quoted name. It
            // then lists the undo and redo stacks, each formatted by
            // ReportHelpers.BuildOperationStackString with the argument 4. ToList captures the
            // stacks as they stand at construction.
            Details =
               $"Old Pattern: {oldPattern.PersistentId.ToString().ToUpper()}, \"{oldPattern.Name}\"\n" +
               $"New Pattern: {newPattern.PersistentId.ToString().ToUpper()}, \"{newPattern.Name}\"\n" +
                "Undo Stack:\n" +
               ReportHelpers.BuildOperationStackString(
                        undoManager.UndoOperations.ToList(), 4) + "\n" +
                "Redo Stack:\n" +
               ReportHelpers.BuildOperationStackString(
                        undoManager.RedoOperations.ToList(), 4);

        }

        public override string Title
        {
            get { return Resources.EditPattern; }
        }

        public override string Description
        {
            get { return Resources.PatternWasEdited; }
        }

        public override string ImageName
        {
            get { return "Editor"; }
        }

        public override string Details { get; }
    }
}
