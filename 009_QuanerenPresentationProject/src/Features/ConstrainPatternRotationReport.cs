/*
 * Builds the undo/redo report for a rotation step change. It stores the affected patterns as items
 * and a details text headed by the new step in radians.
 */
using System.Collections.Generic;

using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternRotationReport : OperationReport
    {
        public ConstrainPatternRotationReport(IReadOnlyCollection<Pattern> patterns, double step)
            : base(null, null)
        {
            SetItems(patterns);

            // The step is printed with six decimals; for example, π/2 appears as "Rotation Step:
            // 1.570796".
            Details = ReportHelpers.BuildPatternIdentificationList($"Rotation Step: {step:F6}", patterns);
        }

        public override string Title => GetTitle(Resources.ConstrainPatternRotation,
            Resources.ConstrainPatternsRotation);

        public override string Description => Resources.PatternsConstrainedByRotation;

        public override string ImageName => "RotationConstraint";

        public override string Details { get; }
    }
}
