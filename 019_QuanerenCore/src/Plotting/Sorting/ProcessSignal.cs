/*
 * Base for list items that carry their own SortingOptions, which GetProcessGroups applies to the
 * group that the signal closes. The options are stored as given, with no null check, unlike
 * ProcessListContainer.
 */
using Quaneren.Core.Serialization;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    [Obfuscation(Exclude = true)]
    public abstract class ProcessSignal : ProcessListItem
    {
        [DataMember(Name = "SortingOptions")]
        private readonly SortingOptions _sortingOptions;

        public SortingOptions SortingOptions
        {
            get { return _sortingOptions; }
        }

        protected ProcessSignal(SortingOptions sortingOptions)
        {
            _sortingOptions = sortingOptions;
        }
    }
}
