/*
 * Builds the undo/redo report for clearing the selection, listing the affected patterns in Details
 * under an empty heading. WithDetails lets a caller swap in a different pattern set by building a
 * fresh report instead of changing this one.
 */
using System.Collections.Generic;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Project.Actions {
    public class DeselectAllPatternsReport : OperationReport {
        public DeselectAllPatternsReport(IEnumerable<Pattern> patterns) : base() {
            Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, patterns);
            Description = Resources.DeselectAllPatternsReportDescription;
        }
        public override string Title => Resources.DeselectAllPatternsReportTitle;
        public override string Description { get; }
        public override string ImageName => "DeselectAll";
        public override string Details { get; }
        public override OperationReport WithDetails(object details) {
            // Anything that is not a pattern sequence, including null, makes the `is` test fail,
            // so the current report is returned unchanged.
            return details is IEnumerable<Pattern> patterns ? new DeselectAllPatternsReport(patterns) : this;
        }
    }
}
