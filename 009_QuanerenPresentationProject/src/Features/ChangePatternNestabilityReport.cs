/*
 * Builds the undo/redo report for allowing or disallowing nesting of a set of patterns. The flag
 * chooses between the allow and disallow resources for the title and description, and the details
 * list each pattern under a header line that records the flag value.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public class ChangePatternNestabilityReport : OperationReport
    {
        public ChangePatternNestabilityReport(IReadOnlyCollection<Quaneren.Core.Pattern> patterns, bool allowNesting)
        {
            SetItems(patterns);
            // Title and Description are computed once here and stored in get-only properties. The
            // description uses the plural resource whatever the number of patterns.
            Title = allowNesting ? GetTitle(Resources.AllowNestingOfPatternUndoTitle, Resources.AllowNestingOfPatternsUndoTitle) :
                GetTitle(Resources.DisallowNestingOfPatternUndoTitle, Resources.DisallowNestingOfPatternsUndoTitle);

            Description = allowNesting ? Resources.AllowNestingOfPatternsUndoDescription :
                Resources.DisallowNestingOfPatternsUndoDescription;

            Details = ReportHelpers.BuildPatternIdentificationList($"AllowNesting: {allowNesting}", patterns);
        }

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName => "Nests";

        public override string Details { get; }
    }
}
