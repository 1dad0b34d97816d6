/*
 * Records a mirror operation as an undo/redo report. The constructor passes the patterns to the
 * base through SetItems and builds a details text headed by the mirror direction. Fixed resources
 * and a literal key supply the title, description and image.
 */
using System.Collections.Generic;

using Quaneren.Presentation.Core.UndoRedo;

using Quaneren.Core;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Project.Features
{
    public class MirrorPatternsReport : OperationReport
    {
        public MirrorPatternsReport(IReadOnlyCollection<Pattern> patterns, MirrorDirection direction)
            : base()
        {
            SetItems(patterns);
            // The direction is formatted by its enum member name, placed ahead of the pattern
            // identification list.
            Details = ReportHelpers.BuildPatternIdentificationList($"Direction: {direction}", patterns);
        }

        #region Properties
        public override string Title { get { return GetTitle(Properties.Resources.MirrorPattern, Properties.Resources.MirrorPatterns); } }

        public override string Description { get { return Properties.Resources.PatternsWereMirrored; } }

        public override string ImageName { get { return @"Mirror"; } }

        public override string Details { get; }
        #endregion
    }
}
