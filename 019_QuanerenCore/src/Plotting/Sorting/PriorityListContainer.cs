/*
 * Abstract step between ProcessListContainer and its priority-list subclasses that accepts only a
 * PriorityList as contents; the base constructor still rejects null contents or options.
 */
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Serialization;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    [Obfuscation(Exclude = true)]
    public abstract class PriorityListContainer : ProcessListContainer
    {
        public PriorityListContainer(PriorityList contents, SortingOptions sortingOptions)
            : base(contents, sortingOptions)
        {
        }
    }
}
