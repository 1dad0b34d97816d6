/*
 * Maps each layer to a ToolReference, serialized as a collection whose items are named
 * ToolReference; ToolMap resolves it against a ToolCollection to get actual tools.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [CollectionDataContract(Namespace = PlottingXmlConstants.DataContractNamespace, ItemName = nameof(ToolReference))]
    public class ToolReferenceMap : Dictionary<Layer, ToolReference>
    {
        public ToolReferenceMap() { }
        public ToolReferenceMap(Dictionary<Layer, ToolReference> toolMap) : base(toolMap) { }
        public ToolReferenceMap(ReadOnlyDictionary<Layer, ToolReference> toolMap) : base(toolMap) { }
    }
}
