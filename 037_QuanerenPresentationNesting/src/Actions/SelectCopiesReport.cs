/*
 * Undo/redo report for a selection change. Two factories choose resource strings for an ordinary
 * selection or for selecting copies after a drop. The private constructor stores the copies as the
 * report's items. It then picks the title from a single and a multiple candidate through GetTitle,
 * and builds the details from the copies' identities.
 */
using Quaneren.Presentation.Nesting.Properties;
using System;
using System.Collections.Generic;
using ACMDN = Quaneren.Core.Nesting;
using PPN = Quaneren.Presentation.Nesting;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class SelectCopiesReport : Core.UndoRedo.OperationReport
    {
        /// <summary>
        /// Factory for an ordinary selection report.
        /// </summary>
        public static SelectCopiesReport SelectCopies(IReadOnlyCollection<ACMDN.Pattern.Copy> copies)
        {
            return new SelectCopiesReport(
                singleTitle: Resources.SelectCopy,
                multipleTitle: Resources.SelectCopies,
                description: Resources.CopiesWereSelected,
                copies: copies);
        }

        /// <summary>
        /// Factory for a report on copies selected after being dropped.
        /// </summary>
        public static SelectCopiesReport SelectDroppedCopies(IReadOnlyCollection<ACMDN.Pattern.Copy> copies)
        {
            return new SelectCopiesReport(
                singleTitle: Resources.SelectDroppedCopy,
                multipleTitle: Resources.SelectDroppedCopies,
                description: Resources.CopiesWereSelectedAfterDropped,
                copies: copies);
        }

        private SelectCopiesReport(String singleTitle, String multipleTitle, String description, IReadOnlyCollection<ACMDN.Pattern.Copy> copies) : base(null, null)
        {
            // Items are registered before GetTitle is called to choose between the single and
            // multiple titles.
            SetItems(copies);

            Title = GetTitle(singleTitle, multipleTitle);
            Description = description;
            Details = CopyReportHelpers.BuildCopyIdentificationList("", copies);
        }

        public override String Title { get; }
        public override String Description { get; }
        public override String ImageName => "Selector";
        public override String Details { get; }
    }
}
