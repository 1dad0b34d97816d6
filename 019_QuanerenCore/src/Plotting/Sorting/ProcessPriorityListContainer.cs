/*
 * Holds a priority order of process types, mixed with breaks, and converts between it and tool
 * lists. Two constructors build one from a tool or tool-reference priority list: each run of tools
 * with the same process type collapses into one process-type entry, and breaks are copied through.
 * GetToolPriorityListContainer goes the other way and expands each process-type entry into the
 * distinct tools that a tool map gives for the layers of a set of copies. The overrides bind the
 * base class's grouping and option replacement to this type.
 */
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Plotting.Sorting
{
    [Obfuscation(Exclude = true)]
    [DataContract(Namespace = NamespaceUtil.QuanerenXmlNamespacePlotting)]
    public class ProcessPriorityListContainer : PriorityListContainer
    {
        #region Contructor Methods
        public ProcessPriorityListContainer(ProcessPriorityList contents, SortingOptions sortingOptions) : base(contents, sortingOptions)
        {
        }
        #endregion

        #region Constructor Helper Methods
        /// <summary>
        /// Uses the tool list's sorting options. It throws InvalidOperationException when the tool
        /// order cannot be expressed as a process order.
        /// </summary>
        public ProcessPriorityListContainer(ToolPriorityListContainer container) :
            base(ProcessesFromToolPriorityList(container), container.SortingOptions)
        {
        }

        public ProcessPriorityListContainer(ToolReferencePriorityListContainer container) :
            base(ProcessesFromToolReferencePriorityList(container), container.SortingOptions)
        {
        }

        /// <summary>
        /// Walks the tools in order and turns each run of consecutive tools with the same
        /// ProcessType into one ProcessTypeProcessListItem. Breaks are copied through and end the
        /// current run; items that are neither a Break nor a Tool are left out. A process type that
        /// comes back later would lose tool order, so it throws. For example, types [P, P, Q] give
        /// [P, Q], while [P, Q, P] throws, and [P, Break, P] throws as well because the list
        /// already holds P.
        /// </summary>
        private static ProcessPriorityList ProcessesFromToolPriorityList(ToolPriorityListContainer toolList)
        {
            var list = new List<ProcessListItem>();
            ProcessType? lastProcessType = null;
            foreach (var element in toolList.Contents)
            {
                if (element is Break)
                {
                    list.Add(element);
                    lastProcessType = null;
                }
                else if (element is Tool)
                {
                    var tool = element as Tool;
                    // A tool that matches the type just added is already covered by that entry.
                    if (lastProcessType != null && tool.ProcessType == lastProcessType.Value) continue;
                    if (ListAlreadyContainsToolProcessType(list, tool))
                        throw new InvalidOperationException("Cannot non-destructively produce a process list from the given tool list.");
                    list.Add(new ProcessTypeProcessListItem(tool.ProcessType));
                    lastProcessType = tool.ProcessType;
                }
            }
            return new ProcessPriorityList(list);
        }

        /// <summary>
        /// Searches the whole list built so far, past any breaks, not only the current run.
        /// </summary>
        private static bool ListAlreadyContainsToolProcessType(List<ProcessListItem> list, Tool tool)
        {
            return list.FirstOrDefault(i => i is ProcessTypeProcessListItem && ((ProcessTypeProcessListItem)i).ProcessType == tool.ProcessType) != null;
        }

        /// <summary>
        /// Same conversion as ProcessesFromToolPriorityList, applied to ToolReference items, with
        /// the duplicate check written inline.
        /// </summary>
        private static ProcessPriorityList ProcessesFromToolReferencePriorityList(ToolReferencePriorityListContainer toolReferenceList)
        {
            var list = new List<ProcessListItem>();
            ProcessType? lastProcessType = null;
            foreach (var element in toolReferenceList.Contents)
            {
                if (element is Break)
                {
                    list.Add(element);
                    lastProcessType = null;
                }
                else if (element is ToolReference)
                {
                    var tool = element as ToolReference;
                    if (lastProcessType != null && tool.ProcessType == lastProcessType.Value) continue;
                    if (list.FirstOrDefault(i => i is ProcessTypeProcessListItem && ((ProcessTypeProcessListItem)i).ProcessType == tool.ProcessType) != null)
                        throw new InvalidOperationException("Cannot non-destructively produce a process list from the given tool list.");
                    list.Add(new ProcessTypeProcessListItem(tool.ProcessType));
                    lastProcessType = tool.ProcessType;
                }
            }
            return new ProcessPriorityList(list);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Keeps the same Contents instance and replaces only the options; the cast depends on
        /// Contents being a ProcessPriorityList, which each constructor here supplies.
        /// </summary>
        public override ProcessListContainer WithSortingOptions(SortingOptions sortingOptions)
        {
            if (sortingOptions == null) throw new ArgumentNullException("sortingOptions");
            return new ProcessPriorityListContainer((ProcessPriorityList)Contents, sortingOptions);
        }

        public override IEnumerable<ProcessListContainer> GetProcessGroups<T>()
        {
            // The factory wraps each group in a new ProcessPriorityList inside a container of this
            // type.
            return base.GetProcessGroups<T>((list, options) => new ProcessPriorityListContainer(new ProcessPriorityList(list), options));
        }
        #endregion

        #region Interpretation Methods

        #region To Other Lists (Tool Lists, Etc.)

        /// <summary>
        /// Takes every copy in the nest.
        /// </summary>
        public ToolPriorityListContainer GetToolPriorityListContainer(Nest nest, ToolMap toolMap)
        {
            return GetToolPriorityListContainer(from copy in nest.Copies
                                                select copy, toolMap);
        }

        /// <summary>
        /// Each copy contributes the layers returned by its GetAllEntityLayers.
        /// </summary>
        public ToolPriorityListContainer GetToolPriorityListContainer(IEnumerable<Copy> copies, ToolMap toolMap)
        {
            return GetToolPriorityListContainer(from copy in copies
                                                select copy.GetAllEntityLayers(), toolMap);
        }

        /// <summary>
        /// Expands the process order into a tool order. Process signals are copied as they are, and
        /// any other item that is not a ProcessTypeProcessListItem throws ArgumentException. Each
        /// process-type entry is replaced by the distinct tools that toolMap gives for any layer of
        /// any copy and that have a matching ProcessType, in the order first met; layers missing
        /// from toolMap are skipped. For example, if layers L1 and L2 both map to tool T of type P
        /// and L3 maps to U of type Q, the entry P yields only [T].
        /// </summary>
        public ToolPriorityListContainer GetToolPriorityListContainer(IEnumerable<IEnumerable<Layer>> copyLayersList, ToolMap toolMap)
        {
            var processes = new List<ProcessListItem>();
            // The sequence is materialized once because the tool query below runs again for every
            // process-type entry.
            IList<IEnumerable<Layer>> collection = copyLayersList as IList<IEnumerable<Layer>> ?? copyLayersList.ToList();
            foreach (var element in Contents)
            {
                var process = element as ProcessSignal;
                if (process != null)
                {
                    processes.Add(process);
                    continue;
                }
                var asProcessTypeListItem = element as ProcessTypeProcessListItem;
                if (asProcessTypeListItem == null)
                    throw new ArgumentException("Unrecognized element in process priority list");
                var tools = from p in collection.SelectMany(layers => layers, (layers, layer) => new { layers, layer })
                            where toolMap.Keys.Contains(p.layer)
                            select toolMap[p.layer];
                var distinctTools = tools.Distinct();
                var filteredTools = from tool in distinctTools
                                    where tool.ProcessType == asProcessTypeListItem.ProcessType
                                    select tool;

                processes.AddRange(filteredTools);
            }
            // The result keeps this container's sorting options.
            return new ToolPriorityListContainer(new ToolPriorityList(processes, true), SortingOptions, true);
        }
        #endregion
        #endregion
    }
}
