/*
 * Undo report for click selection: it stores the given patterns as its items, lists them in
 * Details, and passes GetTitle both the singular and the plural resource title.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Actions
{
    public class SelectPatternsReport : OperationReport
    {
        public SelectPatternsReport(IReadOnlyCollection<Pattern> patterns)
            : base()
        {
            SetItems(patterns);
            Details = ReportHelpers.BuildPatternIdentificationList(string.Empty, patterns);
        }

        public override string Title => GetTitle(Resources.SelectPattern, Resources.SelectPatterns);

        public override string Description { get; } = Resources.PatternsWereSelected;
        public override string ImageName { get; } = "Selector";
        public override string Details { get; }
    }
}
