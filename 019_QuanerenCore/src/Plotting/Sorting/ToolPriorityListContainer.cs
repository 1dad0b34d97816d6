using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting
{
// ReSharper disable once InconsistentNaming

    /// <summary>
    /// A list of objects defining the order of processes including tool references
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [DataContract(Namespace="http://quaneren.com/xml/plotting")] // ReSharper disable once InconsistentNaming
    public class ToolPriorityListContainer:PriorityListContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolPriorityListContainer"/> class.
        /// </summary>
        /// <param name="sortingOptions">The sorting options.</param>
        public ToolPriorityListContainer(SortingOptions sortingOptions):
            base(new ToolPriorityList(), ValidateOptions(sortingOptions))
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolPriorityListContainer"/> class.
        /// </summary>
        /// <param name="container">The process priority list container.</param>
        /// <param name="availableTools">The available tools.</param>
        public ToolPriorityListContainer(ProcessPriorityListContainer container, IEnumerable<Tool> availableTools):
            base(ToolsFromProcessPriorityList(container, availableTools), 
            ValidateOptions(container.SortingOptions.With(cycleOptimization:CycleOptimization.Optimize)))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolPriorityListContainer"/> class.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <param name="sortingOptions">The sorting options.</param>
        /// <param name="isLoose">if set to <c>true</c> the priority list container is loose.</param>
        public ToolPriorityListContainer(ToolPriorityList contents, SortingOptions sortingOptions, bool isLoose)
            : base(contents, sortingOptions)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolPriorityListContainer"/> class.
        /// </summary>
        /// <param name="contents">The process priority list contentst.</param>
        /// <param name="sortingOptions">The sorting options.</param>
        public ToolPriorityListContainer(ToolPriorityList contents, SortingOptions sortingOptions)
            : base(contents, ValidateOptions(sortingOptions))
        { }

        /// <summary>
        /// Resolves tool references against a tool collection. The options are taken as they are
        /// and are not validated, so inside-out ordering is not rejected on this path.
        /// </summary>
        public ToolPriorityListContainer(ToolReferencePriorityListContainer toolReferencePriorityListContainer, ToolCollection toolCollection)
            :base(ResolveToolReferences(toolReferencePriorityListContainer, toolCollection), toolReferencePriorityListContainer.SortingOptions){}

        /// <summary>
        /// First pass: keeps the reference order and adds the first resolved tool for each pair of
        /// process type and mount constraint. Later references that resolve to the same pair are
        /// dropped. Second pass: slots each unused tool next to tools of the same or a related
        /// process type.
        /// </summary>
        private static PriorityList ResolveToolReferences(ToolReferencePriorityListContainer toolReferencePriorityListContainer,
                                       ToolCollection toolCollection)
        {
            
            PriorityList file = new ToolPriorityList();
            // This is a working copy of the collection, so tools used in the first pass can be
            // removed without changing the caller's collection.
            ToolCollection toolList = new ToolCollection(toolCollection);

            foreach (ProcessListItem tx in toolReferencePriorityListContainer.Contents)
            {
                var tr = tx as ToolReference;
                if ( tr != null)
                {
                    // This assumes every reference resolves to a tool. A null result would throw
                    // NullReferenceException on the ProcessType read below.
                    Tool processTool = toolCollection.GetTool(tr, null);
                    if (file.FirstOrDefault(pli =>
                    {
                       var t = pli as Tool;
                       return t != null && t.ProcessType == processTool.ProcessType && t.ToolMountConstraint == processTool.ToolMountConstraint;
                    }
                    ) == null)
                    {
                        file.Add(processTool);
                        // A tool is removed only when it was added. A duplicate that was skipped
                        // stays in toolList and is inserted again by the second pass.
                        toolList.Remove(processTool);
                    }
                }
                else
                    file.Add(tx);
            }


            // Each leftover tool goes in front of the first tool with the same process type. If
            // there is none, it goes in front of the first tool with its abstract type, and if
            // there is none of that either, it is added at the end.
            foreach (Tool tool in toolList)
            {
                                    
                var processType = tool.ProcessType;
                // Reference tools are never placed by this pass.
                if (processType == ProcessType.Reference)
                    continue;

                // Marking variants fall back to Mark and Crease falls back to Cut. For example, a
                // leftover crease tool with no crease tool in the list goes in front of the first
                // Cut tool.
                var abstractProcessType = processType;
                if (ProcessTypeUtilities.IsMarkingProcess(processType))
                    abstractProcessType = ProcessType.Mark;
                else if (processType == ProcessType.Crease)
                    abstractProcessType = ProcessType.Cut;

                var insertIndex = -1;
                var abstractInsertIndex = -1;
                // An exact match ends the search right away. Only the earliest abstract match is
                // kept.
                for (int i = 0; i < file.Count; i++)
                {
                    Tool processTool = file[i] as Tool;
                    if (processTool != null)
                    {
                        if (processTool.ProcessType == processType)
                        {
                            insertIndex = i;
                            break;
                        }
                        if (processTool.ProcessType == abstractProcessType && abstractInsertIndex < 0)
                        {
                            abstractInsertIndex = i;
                        }
                    }
                }
                if (insertIndex < 0)
                {
                    insertIndex = abstractInsertIndex;
                }
                if (insertIndex < 0)
                {
                    file.Add(tool);
                }
                else
                {
                    file.Insert(insertIndex, tool);
                }
            }
            return file;
        }
        /// <summary>
        /// Tools from process priority list.
        /// </summary>
        /// <param name="priorityList">The priority list.</param>
        /// <param name="tools">The the tools.</param>
        /// <returns><code>ToolProcessPriorityList</code>.<see cref="ToolPriorityList"/></returns>
        private static ToolPriorityList ToolsFromProcessPriorityList(ProcessPriorityListContainer priorityList, IEnumerable<Tool> tools)
        {
            // This is the same expansion as the tool-reference container: Breaks are recreated
            // with Optimize, and other items must be ProcessTypeProcessListItem.
            return new ToolPriorityList(priorityList.Contents.SelectMany(item => item is Break
                ? new List<ProcessListItem>
                {
                    (Break)Activator.CreateInstance(item.GetType(), ((Break)item).SortingOptions.With(cycleOptimization: CycleOptimization.Optimize))
                }
                : tools.Where(t => t.ProcessType == ((ProcessTypeProcessListItem)item).ProcessType).ToList<ProcessListItem>()));
        }

        /// <summary>
        /// Validates the options.
        /// </summary>
        /// <param name="sortingOptions">The sorting options.</param>
        /// <returns><code>ToolProcessPriorityList</code>.<see cref="SortingOptions"/></returns>
        /// <exception cref="System.InvalidOperationException">Inside-out ordering requested</exception>
        private static SortingOptions ValidateOptions(SortingOptions sortingOptions)
        {
            // A null sortingOptions throws NullReferenceException here, not ArgumentNullException.
            if (sortingOptions.CycleOptimization == CycleOptimization.EnforceInsideOut)
            {
                // Every constructor that validates options rejects EnforceInsideOut for tool
                // lists. The isLoose constructor and the reference-resolving constructor skip this
                // check.
                throw new InvalidOperationException("Inside-out ordering not allowed in tool priority list.");
            }

            return sortingOptions;
        }

        public override IEnumerable<ProcessListContainer> GetProcessGroups<T>()
        {
            // Each group is rebuilt through the validating constructor, so an inside-out option on
            // a group throws here.
            return GetProcessGroups<T>((list, options) => new ToolPriorityListContainer(new ToolPriorityList(list), options));
        }


        /// <summary>
        /// Clones the instance with the specified sorting options.
        /// </summary>
        /// <param name="sortingOptions">The sorting options.</param>
        /// <returns>A clone of the label with the specified options.</returns>
        public override ProcessListContainer WithSortingOptions(SortingOptions sortingOptions)
        {
            if (sortingOptions == null)
            {
                throw new ArgumentNullException("sortingOptions");
            }
            // This goes through ValidateOptions, so cloning with EnforceInsideOut throws
            // InvalidOperationException.
            return new ToolPriorityListContainer((ToolPriorityList)Contents, sortingOptions);
        }
    }
}
