using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting
{
    [CollectionDataContract(Namespace = PlottingXmlConstants.DataContractNamespace)]
    public class ToolCollection : List<Tool>
    {
        public ToolCollection() { }
        public ToolCollection(IEnumerable<Tool> tools) : base(tools) { }
        public ToolCollection(ToolCollection tools) : base(tools) { }

        #region Get Tool
        /// <summary>
        /// Widens an exact process type to its related group, such as marking types together, Cut
        /// with Notch, and Drill with Punch. Any other process type gives an empty list. The tools
        /// keep the collection's order.
        /// </summary>
        private IReadOnlyList<Tool> GetGroupTools(ProcessType processType)
        {
            List<Tool> groupTools = new List<Tool>();

            foreach (var tool in this)
            {
                switch (processType)
                {
                    case ProcessType.Mark:
                    case ProcessType.Inkjet:
                    case ProcessType.Print:
                        if (tool.ProcessType.IsMarkingProcess()) groupTools.Add(tool);
                        break;
                    case ProcessType.Cut:
                    case ProcessType.Notch:
                        if (tool.ProcessType == ProcessType.Cut || tool.ProcessType == ProcessType.Notch) groupTools.Add(tool);
                        break;
                    case ProcessType.Drill:
                    case ProcessType.Punch:
                        if (tool.ProcessType == ProcessType.Drill || tool.ProcessType == ProcessType.Punch) groupTools.Add(tool);
                        break;
                    case ProcessType.Crease:
                        if (tool.ProcessType == ProcessType.Crease) groupTools.Add(tool);
                        break;
                    case ProcessType.Reference:
                        if (tool.ProcessType == ProcessType.Reference) groupTools.Add(tool);
                        break;
                }
            }

            return groupTools;
        }

        private static Tool GetToolFromIndex(IReadOnlyList<Tool> tools, ToolReference toolReference)
        {
            // Use the last tool in case the index is out of bounds.
            return tools[toolReference.Index < tools.Count
                ? toolReference.Index : tools.Count - 1];
        }

        /// <summary>
        /// Gets a Tool from the ToolCollection using the information provided by a ToolReference.
        /// </summary> 
        /// <remarks> 
        /// This method should return a tool in most cases. First it will look for
        /// exact matches, of process type and index. If it cannot find an exact match with its index,
        /// it will look and see if there any tools with that process type, and use the index to pick one.
        /// If it cannot find that, then it will look for a tool that fits within a Process Type group.
        /// Finally if nothing is found it will just return the first Reference process type it finds, or Null.
        /// </remarks>
        public Tool GetTool(ToolReference toolReference, ToolReference fallbackToolReference = null)
        {
            var tools = GetProcessTools(toolReference.ProcessType);
            if (tools.Any())
            {
                return GetToolFromIndex(tools, toolReference);
            }
            else if (fallbackToolReference != null)
            {
                return GetTool(fallbackToolReference);
            }
            else // Don't bother making a concrete method for this, just make it work somehow
            {
                var groupTools = GetGroupTools(toolReference.ProcessType);
                if (groupTools.Any()) return GetToolFromIndex(groupTools, toolReference);
                return this.FirstOrDefault(t => t.ProcessType == ProcessType.Reference);
            }
        }

        /// <summary>
        /// Does the tool collection have the tool corresponding to the reference given?
        /// </summary>
        public bool HasTool(ToolReference toolReference)
        {
            var tools = GetProcessTools(toolReference.ProcessType);
            // Unlike GetTool, an index past the end counts as missing instead of being clamped to
            // the last tool.
            return tools.Any() && toolReference.Index < tools.Count;
        }

        /// <summary>
        /// Gets the index of a Tool.
        /// </summary>
        public int GetToolIndex(Tool tool)
        {
            // Index among tools of the same process type, not in the whole list. It is -1 if the
            // tool is absent.
            return GetProcessTools(tool.ProcessType).IndexOf(tool);
        }

        /// <summary>
        /// Gets a ToolReference for a given tool.
        /// </summary>
        public ToolReference GetToolReference(Tool tool)
        {
            // Throws for a tool not in the collection, because GetToolIndex gives -1 and the
            // ToolReference constructor rejects negative indexes.
            return new ToolReference(tool.ProcessType, GetToolIndex(tool));
        }

        private IReadOnlyList<Tool> GetProcessTools(ProcessType processType)
        {
            // Copies into a new list on every call, so indexes follow the collection's current
            // order.
            return this.Where(tool => tool.ProcessType == processType).ToList();
        }
        #endregion
    }
}
