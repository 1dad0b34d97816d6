/*
 * Report of the groups removed by a group pass. The names are kept as a read-only snapshot, and
 * HasChanges is true when any name is present.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Properties;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public class MaterialLibraryGroupOptimizationReport : MaterialLibraryOptimizationReport
    {
        public MaterialLibraryGroupOptimizationReport(IProcessNotificationSource notificationSource, IEnumerable<string> groupsRemoved) : base(notificationSource)
        {
            // Enumerates the input once, so later changes to the source sequence do not show in
            // the report.
            GroupsRemoved = groupsRemoved.ToList().AsReadOnly();
        }


        public ReadOnlyCollection<string> GroupsRemoved { get; }

        public bool HasChanges => GroupsRemoved.Any();

        public override string ToString()
        {
            // The count header is always written, including for zero groups.
            var output = string.Format(Resources.NEmptyGroups, GroupsRemoved.Count);
            if (GroupsRemoved.Any())
            {
                // The guard keeps Aggregate away from an empty list, where it would throw. Names
                // are joined with "\n", but the header break uses Environment.NewLine, so
                // ["A","B"] gives the header, ":", a newline, then "A\nB".
                output += ":" + System.Environment.NewLine + GroupsRemoved.Aggregate((p1, p2) => p1 + "\n" + p2);
            }
            return output;
        }
    }
}
