/*
 * Reads and sets the base quota constraint for a group of patterns. GetConstraint returns the base
 * quota shared by all patterns, or -1 when they differ. SetConstraint writes the new base quota
 * into each pattern's constraint container through ConstrainHelper with a report, and skips the
 * edit when nothing would change.
 */
using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Project.Features
{
    public class ConstrainPatternQuota : Feature
    {
        public ConstrainPatternQuota(IEditor editor)
            : base(editor)
        {
        }

        public int GetConstraint(IEnumerable<Pattern> patterns)
        {
            ConstrainHelper helper = new ConstrainHelper(Editor);

            int quota;

            bool patternsAreDifferent = !helper.GetCommonConstraint(
                patterns,
                (container, cons) => container.Quota.BaseQuota == cons.Quota.BaseQuota,
                container => container.Quota.BaseQuota,
                out quota);

            if (patternsAreDifferent)
            {
                // -1 tells the caller that the selected patterns have different base quotas.
                return -1;
            }

            return quota;
        }

        public void SetConstraint(IEnumerable<Pattern> patterns, int quota)
        {
            if (IsBusy || NestEditor.IsBusy)
            {
                return;
            }

            // The input is materialised once, so the no-change check and the report see the same
            // sequence.
            IReadOnlyList<Pattern> patternsToConstrain = patterns.ToReadOnly();

            // If every pattern already has this base quota, the method returns without a report or
            // edit. An empty selection also satisfies All and returns here.
            if (patternsToConstrain.All(p => p.Constraints.Quota.BaseQuota == quota))
            {
                return;
            }

            ConstrainHelper helper = new ConstrainHelper(Editor);
            ConstrainPatternQuotaReport report = new ConstrainPatternQuotaReport(patternsToConstrain, quota);
            // Only the base quota is given to Quota.With, and only the quota position of With is
            // filled. The remaining arguments are null.
            helper.ConstrainPatterns(
                patternsToConstrain,
                c => c.With(c.Quota.With(quota, null, null), null, null, null),
                report);
        }
    }
}
