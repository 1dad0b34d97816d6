/*
 * Describes a pattern extraction in the undo/redo history, with fixed title, description and
 * image, and the details text set to the pattern name formatted by ReportHelpers.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;

namespace Quaneren.Presentation.Project.Features
{
    public class ExtractPatternsReport : OperationReport
    {
        public ExtractPatternsReport(Pattern pattern)
        {
            Details = ReportHelpers.GetPatternName(pattern);
        }


        public override string Title => Properties.Resources.ExtractPatternsReportTitle;
        public override string Description => Properties.Resources.ExtractPatternsReportDescription;
        public override string ImageName => "ExtractPatterns";
        public override string Details { get; }
    }
}
