/*
 * Undo/redo report for switching interior points. The flag picks the sentence ending, so true
 * gives "Interior points were toggled on." and false ends in "off."; all else is fixed.
 */
using Quaneren.Presentation.Core.UndoRedo;
using Plugin.Templates.UI.Properties;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class ToggleInteriorPointsReport : OperationReport
    {
        public ToggleInteriorPointsReport(bool exposed) : base(null, null)
        {
            Details = "Interior points were toggled " + (exposed ? "on." : "off.");
        }

        public override string Title => Resources.ToggleInteriorPointsReportTitle;

        public override string Description => Resources.ToggleInteriorPointsReportDescription;

        public override string ImageName => "Points";

        public override string Details { get; }
    }
}
