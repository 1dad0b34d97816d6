/*
 * Reads and sets the quota multiplier constraint for a group of patterns. GetConstraint returns
 * the multiplier shared by all patterns, or -1 when they differ. SetConstraint writes the new
 * multiplier into each pattern's constraint container through ConstrainHelper with a report, and
 * skips the edit when every pattern already has that value.
 */
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternQuotaMultiplier : Feature
    {
        public ConstrainPatternQuotaMultiplier(IEditor editor)
            : base(editor)
        {
        }

        public int GetConstraint(IEnumerable<Pattern> patterns)
        {
            ConstrainHelper helper = new ConstrainHelper(Editor);

            int quota;

            bool patternsAreDifferent = !helper.GetCommonConstraint(
                patterns,
                (container, cons) => container.Quota.Multiplier == cons.Quota.Multiplier,
                container => container.Quota.Multiplier,
                out quota);

            if (patternsAreDifferent)
            {
                // -1 tells the caller that the selected patterns have different multipliers.
                return -1;
            }

            return quota;
        }

        public void SetConstraint(IEnumerable<Pattern> patterns, int multiplier)
        {
            if (IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            // The input is materialised once, so the check below and the report use the same list.
            IReadOnlyList<Pattern> patternsToConstrain = patterns.ToReadOnly();

            // If every pattern already has this multiplier, the method returns with no report or
            // edit. An empty selection also returns here, because All is true for no items.
            if (patternsToConstrain.All(p => p.Constraints.Quota.Multiplier == multiplier))
            {
                return;
            }

            ConstrainHelper helper = new ConstrainHelper(Editor);
            ConstrainPatternQuotaMultiplierReport report = new ConstrainPatternQuotaMultiplierReport(patternsToConstrain, multiplier);
            // The multiplier goes in the second argument of Quota.With, with the base quota left
            // null. Only the quota position of the container's With is filled.
            helper.ConstrainPatterns(
                patternsToConstrain,
                c => c.With(c.Quota.With(null, multiplier, null), null, null, null),
                report);
        }
    }
}
