/*
 * Undo/redo report for an alignment change on a set of copies. The constructor registers the
 * copies, builds a one-line summary of the alignment and hands it with the copies to
 * CopyReportHelpers to form Details.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting
{
    public class AlignmentChangedReport : OperationReport
    {
        public AlignmentChangedReport(IReadOnlyCollection<Copy> copies, AlignmentLayer layer, AlignmentDirection alignmentDirection) : base(null, null)
        {
            SetItems(copies);
            string layerInfo;
            // A null layer gives the zero-degree message, and the direction is ignored; direction
            // and layer order are only read when a layer is given.
            if (layer == null)
                layerInfo = "Set to 0 degrees.";
            else
            {
                string directionInfo = alignmentDirection == AlignmentDirection.Horizontal ? "Horizontally " : "Vertically ";
                // Order 0 counts as primary; every other order is reported as secondary.
                string layerOrderInfo = layer.Order == 0 ? "Primary." : "Secondary.";
                layerInfo = $"Aligned {directionInfo} to {layerOrderInfo}";
            }

            Details = CopyReportHelpers.BuildCopyIdentificationList(layerInfo, copies);
        }

        public override string Title => GetTitle(Resources.CopyAligned, Resources.CopiesAligned);

        public override string Description => Resources.CopiesWereAligned;

        public override string ImageName => "RotateCCW";

        public override string Details { get; }
    }
}
