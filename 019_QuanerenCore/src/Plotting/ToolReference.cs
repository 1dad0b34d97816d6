/*
 * Names a tool by its process type plus its position among tools of that type in a ToolCollection,
 * which is how ToolCollection resolves and produces references. Fields are readonly and equality
 * compares both parts, so references can serve as dictionary keys or be compared after
 * deserialization.
 */
using Quaneren.Core.Plotting.Sorting;
using System;
using Quaneren.Core.Serialization;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [System.Reflection.Obfuscation(Exclude = true)]
    [DataContract(Namespace = PlottingXmlConstants.DataContractNamespace)]
    [DebuggerDisplay("ProcessType = {" + nameof(ProcessType) + "}, Index = {" + nameof(Index) + "}")]
    public class ToolReference : ProcessListItem
    {
        [DataMember(Name = "ProcessType", Order = 0)]
        public readonly ProcessType ProcessType = ProcessTypeDefault;
        public static readonly ProcessType ProcessTypeDefault = ProcessType.Mark;
        public static readonly Quaneren.Core.Serialization.AtomicElement<ProcessType> ProcessTypeElement = new Quaneren.Core.Serialization.AtomicElement<ProcessType>(
            nameof(ProcessType),
            defaultValue: ProcessTypeDefault,
            versions: new[]
            {
                new Quaneren.Core.Serialization.AtomicVersion<ProcessType>(
                    version: 1,
                    ToolReferenceXml.Constants.V0001.ProcessType,
                    valueConverter: AtomicReader.ReadAsEnum<ProcessType>,
                    objectConverter: AtomicBuilder.BuildAsIs
                )
            }
        );

        /// <summary>
        /// Zero-based position among tools of the same ProcessType, in collection order;
        /// ToolCollection clamps a too-large value to the last such tool.
        /// </summary>
        [DataMember(Name = "Index", Order = 10)]
        public readonly int Index = IndexDefault;
        public static readonly int IndexDefault = 0;
        public static readonly Quaneren.Core.Serialization.AtomicElement<int> IndexElement = new Quaneren.Core.Serialization.AtomicElement<int>(
            nameof(Index),
            defaultValue: IndexDefault,
            versions: new[]
            {
                new Quaneren.Core.Serialization.AtomicVersion<int>(
                    version: 1,
                    ToolReferenceXml.Constants.V0001.Index,
                    valueConverter: AtomicReader.ReadAsInteger,
                    objectConverter: AtomicBuilder.BuildAsIs
                )
            }
        );

        public ToolReference() { }
        public ToolReference(ProcessType processType, int index = 0)
        {
            // Only this constructor rejects negative indexes; the parameterless one leaves Index
            // at 0.
            if (index < 0) throw new ArgumentException("Tool index should be greater than or equal to zero.");
            ProcessType = processType;
            Index = index;
        }

        public override bool Equals(object obj)
        {
            if (obj.References(this)) return true;
            ToolReference reference = obj as ToolReference;
            // Equal when both process type and index match, so two separate objects for the same
            // slot compare equal.
            return (reference != null) && (reference.ProcessType == this.ProcessType) && (reference.Index == this.Index);
        }

        public override int GetHashCode()
        {
            // An Int32 hashes to its own value, so index 0 leaves just the process type's hash.
            // Equal references always give equal hashes, as Equals requires.
            return this.ProcessType.GetHashCode() ^ this.Index.GetHashCode();
        }
    }
}
