/*
 * Builds the undo/redo report for turning a pattern into an array, with details listing the array
 * parameters above the pattern's identification.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class DuplicatePatternsIntoArrayReport : OperationReport
    {
        public DuplicatePatternsIntoArrayReport(Pattern pattern, int rows, int columns, double lineRemovalTolerance)
            : base(null, null)
        {
            // For example, 2 rows, 3 columns and tolerance 0.05 give three lines: "Rows: 2",
            // "Columns: 3" and "Line Removal Tolerance: 0.050".
            string patternArray = $"Rows: {rows}\n" +
                $"Columns: {columns}\n" +
                $"Line Removal Tolerance: {lineRemovalTolerance:F3}";

            // The single pattern is wrapped in a one-element array for the list builder, and no
            // SetItems call is made.
            Details = ReportHelpers.BuildPatternIdentificationList(patternArray, new[] { pattern });
        }

        public override string Title => Resources.DuplicatePatternArray;

        public override string Description => Resources.PatternWasDuplicatedIntoArray;

        public override string ImageName => "DuplicateArray";

        public override string Details { get; }
    }
}
