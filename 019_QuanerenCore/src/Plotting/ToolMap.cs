/*
 * Maps each layer to the Tool that processes it, built either directly or by resolving a
 * ToolReferenceMap through ToolCollection.GetTool. Derived maps are new instances:
 * WithResolvedRemaps swaps each remapped tool for its target, and
 * WithMountableToolsAndResolvedMaps also drops null and reference tools. Lookups go by layer name
 * or by tool Id and process type.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting.Sorting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [CollectionDataContract(Namespace = PlottingXmlConstants.DataContractNamespace, ItemName = "ToolMapping")]
    public class ToolMap : Dictionary<Layer, Tool>
    {
        public ToolMap() { }
        public ToolMap(Dictionary<Layer, Tool> toolMap) : base(toolMap) { }
        public ToolMap(ToolReferenceMap referenceMap, ToolCollection toolCollection) : base(GenerateToolMap(referenceMap, toolCollection)) { }
        public ToolMap(ReadOnlyDictionary<Layer, ToolReference> toolReferences, ToolCollection toolCollection) : this(new ToolReferenceMap(toolReferences), toolCollection) { }

        static private ToolMap GenerateToolMap(ToolReferenceMap referenceMap, ToolCollection toolCollection)
        {
            // GetTool can fall back to another tool or return null, so a value may be null or
            // differ from the tool the reference named.
            return new ToolMap(referenceMap.ToDictionary(entry => entry.Key, entry => toolCollection.GetTool(entry.Value)));
        }

        public Layer ReferenceLayer
        {
            get
            {
                // Matches the name exactly and case-sensitively; First throws when no layer is
                // named Reference.
                return this.Keys.First(l => l.Name.Equals("Reference", System.StringComparison.Ordinal));
            }
        }

        public ToolMap WithResolvedRemaps()
        {
            return new ToolMap(this.ToDictionary(pair => pair.Key, pair => pair.Value.IsRemapped ? pair.Value.Remap : pair.Value));
        }


        public ToolMap WithMountableToolsAndResolvedMaps()
        {
            var relevantTools = new Dictionary<Layer, Tool>();
            foreach (var entry in this)
            {
                // Just skip reference layers -them being here is some kind of mistake 
                if (entry.Value != null && entry.Value.ProcessType != ProcessType.Reference)
                {
                    relevantTools.Add(entry.Key, entry.Value);
                }
            }

            // Remaps are resolved one step only, so a target that is itself remapped is kept as
            // is.
            var toReturn = new Dictionary<Layer, Tool>();
            foreach (var entry in relevantTools)
            {
                // Tools remapped to a reference tool are skipped; other remaps are resolved.
                if (entry.Value.IsRemapped)
                {
                    if (entry.Value.Remap.ProcessType != ProcessType.Reference)
                    {
                        toReturn.Add(entry.Key, entry.Value.Remap);
                    }
                }
                else
                {
                    toReturn.Add(entry.Key, entry.Value);
                }
            }

            return new ToolMap(toReturn);
        }

        public IEnumerable<Tool> Tools()
        {
            // Returns a copy, so later changes to the map do not affect the list.
            var ret = new List<Tool>();
            foreach (var value in Values)
            {
                ret.Add(value);
            }

            return ret;
        }

        /// <summary>
        /// Tries to return the corresponding layer for a tool.
        /// </summary>
        public Layer GetLayer(Tool tool)
        {
            // Matches by Id and process type. When nothing matches, FirstOrDefault gives a default
            // pair whose Key is null.
            return tool == null
                ? null
                : this.FirstOrDefault(p => p.Value.Id == tool.Id && p.Value.ProcessType == tool.ProcessType).Key;
        }

        public bool IsOverUnderCutEnabled()
        {
            foreach (var tool in this.Values)
            {
                // Only ContinuousSteeredTool values can enable over/under cut; one such tool is
                // enough to return true.
                if ((tool as ContinuousSteeredTool) is ContinuousSteeredTool continuousTool && continuousTool.IsOverUnderCutEnabled) return true;
            }
            return false;
        }
    }
}
