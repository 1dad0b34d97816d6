/*
 * Replaces one pattern with an array built from it. PatternToArray.MakeArray produces the
 * rows-by-columns pattern using the given line removal tolerance. ReplacePattern then swaps it in
 * with a report describing the parameters and GeometryResourceGeneration.New.
 */
using Quaneren.Core;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Project.Features
{
    public class DuplicatePatternsIntoArray : Feature
    {
        public DuplicatePatternsIntoArray(IEditor editor)
            : base(editor)
        {
        }

        public void Duplicate(Pattern pattern, int rows, int columns, double lineRemovalTolerance)
        {
            Pattern arrayPattern = PatternToArray.MakeArray(pattern, rows, columns, lineRemovalTolerance);

            DuplicatePatternsIntoArrayReport report = new DuplicatePatternsIntoArrayReport(pattern, rows, columns,
                lineRemovalTolerance);

            ReplacePattern(pattern, arrayPattern, report, GeometryResourceGeneration.New);
        }
    }
}
