/*
 * Builds the undo/redo report for a quota multiplier change. It stores the affected patterns as
 * items and a details text headed by the new multiplier value.
 */
using System.Collections.Generic;

using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternQuotaMultiplierReport : OperationReport
    {
        public ConstrainPatternQuotaMultiplierReport(IReadOnlyCollection<Pattern> patterns, int multiplier)
            : base(null, null)
        {
            SetItems(patterns);

            // For example, a multiplier of 3 gives the header "Multiplier: 3" above the pattern
            // identification list.
            Details = ReportHelpers.BuildPatternIdentificationList($"Multiplier: {multiplier}", patterns);
        }

        public override string Title => GetTitle(Resources.ConstrainPatternToQuotaMultiplier,
            Resources.ConstrainPatternsToQuotaMultiplier);

        public override string Description => Resources.PatternsWereConstrainedByQuotaMultiplier;

        public override string ImageName => "CopyQuotaMultiplier";

        public override string Details { get; }
    }
}
