/*
 * Builds the undo/redo report for duplicating patterns. It stores the patterns as items and a
 * details text headed by the offset and the reverse flag.
 */
using System.Collections.Generic;

using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class DuplicatePatternsReport : OperationReport
    {
        public DuplicatePatternsReport(IReadOnlyCollection<Pattern> patterns, double deltaX, double deltaY, bool reverse)
            : base(null, null)
        {
            SetItems(patterns);

            // Deltas use three decimals. For example, 12.5, 0 and true give "Delta X: 12.500",
            // "Delta Y: 0.000" and "Reverse: True" on separate lines.
            string sortAndFilterItem = $"Delta X: {deltaX:F3}\n" +
                                       $"Delta Y: {deltaY:F3}\n" +
                                       $"Reverse: {reverse}";

            Details = ReportHelpers.BuildPatternIdentificationList(sortAndFilterItem, patterns);
        }

        /// <summary>
        /// GetTitle chooses between the singular and plural duplicate-pattern resource texts.
        /// </summary>
        public override string Title => GetTitle(Resources.DuplicatePattern, Resources.DuplicatePatterns);

        public override string Description => Resources.PatternsWereDuplicated;

        public override string ImageName => "DuplicateCopy";

        public override string Details { get; }
    }
}
