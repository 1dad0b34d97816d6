/*
 * List entry that stands for every tool of one process type. It holds only that ProcessType, is
 * serialized by reference, and GetToolPriorityListContainer expands it into concrete tools.
 */
using Quaneren.Core.Serialization;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [DataContract(IsReference = true, Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    [Obfuscation(Exclude = true)]
    public class ProcessTypeProcessListItem : ProcessListItem
    {
        [DataMember(Name = "ProcessType")]
        public readonly ProcessType _processType;

        public ProcessType ProcessType
        {
            get { return _processType; }
        }

        public ProcessTypeProcessListItem(ProcessType processType)
        {
            _processType = processType;
        }
    }
}
