/*
 * Undo/redo report for a pattern removal. The removed patterns are registered as report items and
 * listed with no heading in Details, and the title is chosen from the singular and plural removal
 * resources.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions {
    public class RemovePatternsReport : OperationReport {
        public RemovePatternsReport(IReadOnlyCollection<Pattern> patterns) : base() {
            SetItems(patterns);
            Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, patterns);
        }
        public override string Title => GetTitle(Resources.RemovePattern, Resources.RemovePatterns);
        public override string Description => Resources.PatternsWereRemoved;
        public override string ImageName => "Delete";
        public override string Details { get; }
    }
}
