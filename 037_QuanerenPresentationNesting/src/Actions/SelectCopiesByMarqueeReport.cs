/*
 * Operation report for a marquee selection; it is created empty and can be rebuilt with the
 * selected copies through WithDetails.
 */
using System.Collections.Generic;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class SelectCopiesByMarqueeReport : OperationReport
    {
        /// <summary>
        /// The empty form carries no items, and Details stays null.
        /// </summary>
        public SelectCopiesByMarqueeReport() : base(null, null) { }

        public SelectCopiesByMarqueeReport(IReadOnlyCollection<Copy> copies) : base(null, null)
        {
            SetItems(copies);
            Details = CopyReportHelpers.BuildCopyIdentificationList("", copies);
        }

        public override string Title => GetTitle(Resources.SelectCopyMarquee, Resources.SelectCopiesMarquee);

        public override string Description => Resources.CopiesWereSelectedMarquee;

        public override string ImageName => "MarqueeSelect";

        public override string Details { get; }

        /// <summary>
        /// Only a collection of copies produces a new, filled report with an unprefixed
        /// identification list; any other details value returns this report unchanged.
        /// </summary>
        public override OperationReport WithDetails(object details) 
            => details is IReadOnlyCollection<Copy> copies 
                ? new SelectCopiesByMarqueeReport(copies) 
                : this;
    }
}
