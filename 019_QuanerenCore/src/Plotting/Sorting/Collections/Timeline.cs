/*
 * Holds an ordered run of process list items, exposes its tools, and refuses process-type items in
 * its constructor, indexer setter, Add, AddRange, Insert and InsertRange.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
    /// <summary>
    /// A timeline element. A sequence of processes, and tools to execute these precesses using
    /// </summary>
    public class Timeline : ProcessList
    {
        public IEnumerable<Tool> Tools => this.OfType<Tool>();

        /// <summary>
        /// Hides the List indexer with new, so the check runs only when the list is reached through
        /// a Timeline-typed reference.
        /// </summary>
        public new ProcessListItem this[int index]
        {
            get { return base[index]; }
            set
            {
                ValidateTimelineElement(value);
                base[index] = value;
            }
        }

        Timeline(){ }

        public Timeline(IEnumerable<ProcessListItem> priorityList)
            : base(ValidateTimeline(priorityList))
        {
        }

        /// <summary>
        /// Returns the same sequence it checked, so the base enumerates it a second time; it must
        /// yield the same items both times.
        /// </summary>
        protected static IEnumerable<ProcessListItem> ValidateTimeline(IEnumerable<ProcessListItem> priorityList)
        {
            foreach(var element in priorityList)
                ValidateTimelineElement(element);

            return priorityList;
        }

        protected static void ValidateTimelineElement(ProcessListItem priorityElement)
        {
            // Only process-type items are refused; null, tools and other items pass.
            if (priorityElement is ProcessTypeProcessListItem)
                throw new ArgumentException("Process types not allowed in the timeline.");
        }

        public new void Add(ProcessListItem element)
        {
            ValidateTimelineElement(element);
            base.Add(element);
        }

        public new void AddRange(IEnumerable<ProcessListItem> collection)
        {
            // Every item is checked before any is added, so one rejected item leaves the list
            // unchanged.
            ValidateTimeline(collection);
            base.AddRange(collection);
        }

        public new void Insert(int index, ProcessListItem item)
        {
            ValidateTimelineElement(item);
            base.Insert(index, item);
        }

        public new void InsertRange(int index, IEnumerable<ProcessListItem> collection)
        {
            ValidateTimeline(collection);
            base.InsertRange(index, collection);
        }
    };
}
