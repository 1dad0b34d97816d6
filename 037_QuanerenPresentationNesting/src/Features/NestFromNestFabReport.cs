/*
 * Builds the operation report for a NestFab auto-nest. The title shows the result's utilization to
 * two decimals, and the details list the sheet count followed by one line per nested sheet with
 * its placement count.
 */
using System.Linq;
using System.Text;
using Quaneren.Core;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Nesting.NestFab.Serialization;

namespace Quaneren.Presentation.Nesting.Features
{
    public class NestFromNestFabReport : OperationReport
    {
        public NestFromNestFabReport(MyNestingResult result)
        {
            Title = $"{Resources.AutoNest} [NestFab, {Resources.Efficiency}: {result.NestResult.Util:F2}%]";

            // Singular and plural labels are chosen by count, both for the header and for each
            // sheet line.
            var nestLabel = result.NestResult.NestedSheets.Length == 1 ? Resources.Nest : Resources.Nests;
            var detailsBuilder = new StringBuilder($"{result.NestResult.NestedSheets.Length} {nestLabel}");

            // Each line is indented under the header and numbered from 1. For example, sheets with
            // 3 and 1 placements give a header followed by two lines.
            for (var sheetIndex = 0; sheetIndex < result.NestResult.SheetsNested; sheetIndex++)
            {
                var copyCount = result.NestResult.NestedSheets[sheetIndex].Placement.Length;
                var copyLabel = copyCount == 1 ? Resources.Copy : Resources.Copies;
                detailsBuilder.Append($"\n  {Resources.Nest} {sheetIndex + 1}: {copyCount} {copyLabel}");
            }

            Details = detailsBuilder.ToString();
        }

        public override string Title { get; }
        public override string Description => Resources.NestFromNestFabReport;
        public override string ImageName => "Autonest";
        public override string Details { get; }
    }
}
