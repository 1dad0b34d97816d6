/*
 * Undo/redo report for clearing the pattern selection. Details is the identification list of the
 * given patterns under an empty header. Title, description and the "DeselectAll" icon name come
 * from fixed resources and strings, independent of the patterns.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;

namespace Plugin.Templates.UI.Presentation.Actions.Reports
{
    public class DeselectAllPatternsReport : OperationReport
    {
        public DeselectAllPatternsReport(IEnumerable<Pattern> patterns) : base(null, null)
        {
            Details = OperationReportHelper.BuildPatternIdentificationList(string.Empty, patterns);
        }

        public override string Title => Resources.DeselectAllPatternsReportTitle;

        public override string Description => Resources.DeselectAllPatternsReportDescription;

        public override string ImageName => "DeselectAll";

        public override string Details { get; }
    }
}
