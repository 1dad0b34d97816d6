using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Quaneren.Core.Plotting.Sorting.Collections;

namespace Quaneren.Core.Plotting.Sorting
{
// ReSharper disable once InconsistentNaming

    /// <summary>
    /// A list of objects defining the order of processes including only tool references
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    [DataContract(Namespace="http://quaneren.com/xml/plotting")] // ReSharper disable once InconsistentNaming
    public class ToolReferencePriorityListContainer:PriorityListContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolReferencePriorityListContainer"/> class.
        /// </summary>
        /// <param name="sortingOptions">The sorting options.</param>
        public ToolReferencePriorityListContainer(SortingOptions sortingOptions):
            base(new ToolReferencePriorityList(Enumerable.Empty<ProcessListItem>()), ValidateOptions(sortingOptions))
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolReferencePriorityListContainer"/> class.
        /// </summary>
        /// <param name="container">The process priority list container.</param>
        /// <param name="availableToolReferencs">The available tools.</param>
        public ToolReferencePriorityListContainer(ProcessPriorityListContainer container, IEnumerable<ToolReference> availableToolReferencs):
            base(ToolReferencesFromProcessPriorityList(container, availableToolReferencs), 
            ValidateOptions(container.SortingOptions.With(cycleOptimization:CycleOptimization.Optimize)))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolReferencePriorityListContainer"/> class.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <param name="sortingOptions">The sorting options.</param>
        /// <param name="isLoose">if set to <c>true</c> the priority list container is loose.</param>
        public ToolReferencePriorityListContainer(ToolReferencePriorityList contents, SortingOptions sortingOptions, bool isLoose)
            : base(contents, sortingOptions){}

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolReferencePriorityListContainer"/> class.
        /// </summary>
        /// <param name="contents">The process priority list contentst.</param>
        /// <param name="sortingOptions">The sorting options.</param>
        public ToolReferencePriorityListContainer(ToolReferencePriorityList contents, SortingOptions sortingOptions):
            base(contents, ValidateOptions(sortingOptions))
        {}

        /// <summary>
        /// Tools from process priority list.
        /// </summary>
        /// <param name="priorityList">The priority list.</param>
        /// <param name="toolReferences">The the tools.</param>
        /// <returns><code>ToolReferenceProcessPriorityList</code>.<see cref="ToolReferencePriorityList"/></returns>
        private static ToolReferencePriorityList ToolReferencesFromProcessPriorityList(ProcessPriorityListContainer priorityList, IEnumerable<ToolReference> toolReferences)
        {
            // Each Break in the process list is recreated as a new instance of its own concrete
            // type, with cycle optimization forced to Optimize. Every other item is cast to
            // ProcessTypeProcessListItem, so any other item type throws InvalidCastException. A
            // process type with no matching tool reference adds nothing, and the order of the
            // process list is kept.
            return new ToolReferencePriorityList(priorityList.Contents.SelectMany(item => item is Break
                ? new List<ProcessListItem>
                {
                    (Break)Activator.CreateInstance(item.GetType(), ((Break)item).SortingOptions.With(cycleOptimization: CycleOptimization.Optimize))
                }
                : toolReferences.Where(t => t.ProcessType == ((ProcessTypeProcessListItem)item).ProcessType).ToList<ProcessListItem>()));
        }

        /// <summary>
        /// Validates the options.
        /// </summary>
        /// <param name="sortingOptions">The sorting options.</param>
        /// <returns><code>ToolReferenceProcessPriorityList</code>.<see cref="SortingOptions"/></returns>
        /// <exception cref="System.ArgumentNullException">sortingOptions</exception>
        private static SortingOptions ValidateOptions(SortingOptions sortingOptions)
        {
            // Only null is rejected here. Unlike the tool container, inside-out ordering is let
            // through, so either container type can carry it.
            if (sortingOptions == null)
            {
                throw new ArgumentNullException("sortingOptions");
            }

            return sortingOptions;
        }

        /// <summary>
        /// Each group is rebuilt as a ToolReferencePriorityListContainer, so grouping keeps the
        /// concrete container type.
        /// </summary>
        public override IEnumerable<ProcessListContainer> GetProcessGroups<T>()
        {
            // This goes through the constructor that validates options, so a null options value
            // for a group throws.
            return GetProcessGroups<T>((list, options) => new ToolReferencePriorityListContainer(new ToolReferencePriorityList(list), options));
        }


        /// <summary>
        /// Clones the instance with the specified sorting options.
        /// </summary>
        /// <param name="sortingOptions">The sorting options.</param>
        /// <returns>A clone of the label with the specified options.</returns>
        public override ProcessListContainer WithSortingOptions(SortingOptions sortingOptions)
        {
            // The cast assumes Contents is a ToolReferencePriorityList. Contents built by the
            // sorting-options-only constructor is an empty ToolReferencePriorityList.
            return new ToolReferencePriorityListContainer((ToolReferencePriorityList)Contents, sortingOptions);
        }
    }
}
