/*
 * Builds the undo/redo report for a base quota change. It stores the affected patterns as items
 * and lists them under a header showing the new quota.
 */
using System.Collections.Generic;

using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternQuotaReport : OperationReport
    {
        public ConstrainPatternQuotaReport(IReadOnlyCollection<Pattern> patterns, int quota)
            : base(null, null)
        {
            SetItems(patterns);

            // For example, a quota of 5 produces the header "Quota: 5" above the identification
            // list.
            Details = ReportHelpers.BuildPatternIdentificationList($"Quota: {quota}", patterns);
        }

        public override string Title => GetTitle(Resources.ConstrainPatternToQuota, Resources.ConstrainPatternsToQuota);

        public override string Description => Resources.PatternsWereConstrainedByQuota;

        public override string ImageName => "CopyQuota";

        public override string Details { get; }
    }
}
