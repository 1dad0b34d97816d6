/*
 * Records a rotation-constraint operation as an undo/redo report. The constructor registers the
 * affected patterns through SetItems and builds a details text headed by the tilt value. The
 * title, description and image key come from fixed resources or literals.
 */
using System.Collections.Generic;

using Quaneren.Presentation.Core.UndoRedo;

using Quaneren.Core;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternRotationTiltReport : OperationReport
    {
        public ConstrainPatternRotationTiltReport(IReadOnlyCollection<Pattern> patterns, double tilt)
            : base()
        {
            SetItems(patterns);
            // The tilt is printed with six decimals in the current culture above the pattern list;
            // for example, 0.5 gives "Rotation Tilt: 0.500000".
            Details = ReportHelpers.BuildPatternIdentificationList($"Rotation Tilt: {tilt:F6}", patterns);
        }

        #region Properties
        public override string Title { get { return GetTitle(Properties.Resources.ConstrainPatternRotation, Properties.Resources.ConstrainPatternsRotation); } }

        public override string Description { get { return Properties.Resources.PatternsConstrainedByRotation; } }

        public override string ImageName { get { return @"RotationConstraint"; } }

        public override string Details { get; }
        #endregion
    }
}
