/*
 * Builds the undo/redo report for changing the initial copy rotation of patterns. One constructor
 * covers setting the rotation type and the other covers setting the rotation value. Each writes
 * the new value into a header line above the pattern identification list, while the title,
 * description and image are shared.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternInitialCopyRotationReport : OperationReport
    {
        public ConstrainPatternInitialCopyRotationReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns, RotationType rotationType)
        {
            SetItems(patterns);
            Details = ReportHelpers.BuildPatternIdentificationList($"RotationType: {rotationType}", patterns);
        }

        public ConstrainPatternInitialCopyRotationReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns, double rotation)
        {
            SetItems(patterns);
            // The value is converted with ToDegrees before it is written into the details.
            Details = ReportHelpers.BuildPatternIdentificationList($"Initial copy rotation: {rotation.ToDegrees()}", patterns);
        }

        public override string Title => GetTitle(Resources.SetPatternInitialCopyRotation, Resources.SetPatternsInitialCopyRotation);

        public override string Description => Resources.InitialCopyRotationChanged;

        public override string ImageName => "InitialCopyRotation";

        public override string Details { get; }
    }
}
