/*
 * Builds the undo/redo report for deselecting all copies. The title, description and image are
 * fixed, and the details text comes from the given copies' identification list. WithDetails
 * rebuilds the report from another copy sequence.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class DeselectAllCopiesReport : OperationReport
    {
        public DeselectAllCopiesReport(IEnumerable<Copy> copies) : base(null, null)
        {
            Details = CopyReportHelpers.BuildCopyIdentificationList(string.Empty, copies);
        }

        public override string Title => Resources.DeselectAllCopies;

        public override string Description => Resources.AllCopiesDeselected;

        public override string ImageName => "DeselectAll";

        public override string Details { get; }

        public override OperationReport WithDetails(object details)
        {
            // If the details value is anything other than a copy sequence, including null, this
            // same report is returned unchanged instead of a new one.
            return details is IEnumerable<Copy> cs ? new DeselectAllCopiesReport(cs) : this;
        }
    }
}
