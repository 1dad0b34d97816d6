/*
 * Defines the marker items that split a process list into groups. Break divides into HardBreak and
 * SoftBreak; PassBreak is the concrete hard break, and PassComponentBreak and CopyBreak are the
 * concrete soft ones. Each break keeps the SortingOptions it was built with through ProcessSignal,
 * and ProcessListContainer.GetProcessGroups applies them to the group that the break closes.
 * PassBreak also holds a parsing directive and pass options, which default to InternalsOnly and
 * PauseOnComplete.
 */
using Quaneren.Core.Serialization;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    public abstract class Break : ProcessSignal
    {
        protected Break(SortingOptions sortingOptions) : base(sortingOptions) { }
    }
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    public abstract class HardBreak : Break
    {
        protected HardBreak(SortingOptions sortingOptions) : base(sortingOptions) { }
    }
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    public class PassBreak : HardBreak
    {
        /// <summary>
        /// Of PassBreak's two settings, only this one carries a DataMember attribute; PassOptions
        /// below has none, so the data-contract serializer does not write it.
        /// </summary>
        [DataMember(Name = "ParsingDirective")]
        private readonly ParsingDirective _parsingDirective;

        public ParsingDirective ParsingDirective { get { return _parsingDirective; } }

        public PassOptions PassOptions { get; private set; }

        public PassBreak(SortingOptions sortingOptions, ParsingDirective parsingDirective = ParsingDirective.InternalsOnly, PassOptions passOptions = PassOptions.PauseOnComplete)
            : base(sortingOptions)
        {
            _parsingDirective = parsingDirective;
            PassOptions = passOptions;
        }
    }
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    public abstract class SoftBreak : Break
    {
        protected SoftBreak(SortingOptions sortingOptions) : base(sortingOptions) { }
    }
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    public class PassComponentBreak : SoftBreak
    {
        public PassComponentBreak(SortingOptions sortingOptions) : base(sortingOptions) { }
    }
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    public class CopyBreak : SoftBreak
    {
        public CopyBreak(SortingOptions sortingOptions) : base(sortingOptions) { }
    }
}
