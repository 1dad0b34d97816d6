/*
 * Carries the inputs of one AutoReplace run: a progress sink that each pipeline null-checks before
 * reporting, the pattern to rewrite, and whether CallOptimizeFunction centers the result, which is
 * true unless the caller passes false.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Core.Graphs;

namespace Quaneren.Core.PatternOptimizationEngine
{
    public class AutoReplaceData
    {
        public AutoReplaceData(IProcessNotificationSource processNotificationSource, Pattern targetPattern, bool centerEntities = true)
        {
            ProcessNotificationSource = processNotificationSource;
            TargetPattern = targetPattern;
            CenterEntities = centerEntities;
        }

        public IProcessNotificationSource ProcessNotificationSource { get; }

        public Pattern TargetPattern { get; }

        public bool CenterEntities { get; }
    }
}
