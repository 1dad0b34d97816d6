/*
 * Undo/redo report for removing every control from a pattern. Details shows the old and new
 * pattern, each as its persistent id in upper case followed by its name in quotes. Title,
 * description and icon name are fixed.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class RemoveAllControlsReport : OperationReport
    {
        public RemoveAllControlsReport(Pattern oldPattern, Pattern newPattern) : base(null, null)
        {
            Details = string.Format("Old Pattern: {0}: \"{1}\"\nNew Pattern: {2}: \"{3}\"",
                oldPattern.PersistentId.ToString().ToUpper(), oldPattern.Name,
                newPattern.PersistentId.ToString().ToUpper(), newPattern.Name);
        }

        public override string Title => Resources.RemoveAllControls;

        public override string Description => Resources.RemoveAllControlsReportDescription;

        public override string ImageName => "Delete";

        public override string Details { get; }
    }
}
