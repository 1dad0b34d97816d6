/*
 * Undo/redo report for a select-all, with a fixed title, description and image, and details
 * listing the identities of the given copies.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using System;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class SelectAllCopiesReport : OperationReport
    {
        public SelectAllCopiesReport(IEnumerable<Copy> copies) : base(null, null)
        {
            // Details are built once here from the copies passed in, not recomputed later.
            Details = CopyReportHelpers.BuildCopyIdentificationList("", copies);
        }

        public override String Title => Resources.SelectAllCopies;
        public override String Description => Resources.AllCopiesWereSelected;
        public override String ImageName => "SelectAll";
        public override String Details { get; }
    }
}
