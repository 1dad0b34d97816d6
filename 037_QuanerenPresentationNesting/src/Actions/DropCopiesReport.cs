/*
 * Describes a drop of copies onto a nest as an undo/redo operation report, storing the dropped
 * copies as its items and a "New copies:" identification list as its details.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class DropCopiesReport : OperationReport
    {
        public DropCopiesReport(IReadOnlyCollection<Copy> copies) : base(null, null)
        {
            SetItems(copies);
            Details = CopyReportHelpers.BuildCopyIdentificationList("New copies:", copies);
        }

        /// <summary>
        /// Hands GetTitle both the singular and the plural resource string.
        /// </summary>
        public override string Title => GetTitle(Resources.DroppedCopy, Resources.DroppedCopies);

        public override string Description => Resources.CopiesDroppedOnNest;

        public override string ImageName => "Copy";

        public override string Details { get; }
    }
}
