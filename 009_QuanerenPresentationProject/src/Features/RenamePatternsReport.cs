/*
 * Describes a rename in the undo/redo history. The renamed patterns become the report items, and
 * the details start with the new name, followed by an identification list of those patterns. The
 * title comes from GetTitle over the single and plural rename resources.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Properties = Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class RenamePatternsReport : OperationReport
    {
        public RenamePatternsReport(IReadOnlyCollection<Pattern> patterns, string name)
        {
            SetItems(patterns);
            Details = ReportHelpers.BuildPatternIdentificationList($"New Name: {name}", patterns);
        }

        public override string Title => GetTitle(Properties.Resources.RenamePattern, Properties.Resources.RenamePatterns);
        public override string Description => Properties.Resources.SelectedPatternsRenamed;
        public override string ImageName => "Label";
        public override string Details { get; }
    }
}
