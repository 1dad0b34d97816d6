/*
 * Holds the ProcessTool wrappers for one group in display order. Code that reorders the items
 * calls NotifyOrderChange, which raises OrderChanged so the owning group can refresh the numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core;
using Quaneren.Core.Plotting;

namespace Quaneren.PatternSmith.ToolPriority
{
    public class ProcessToolCollection : ObservableCollection<ProcessTool>, IReorderableCollection
    {
        public ProcessToolCollection()
        {            
        }

        /// <summary>
        /// Wraps each core tool in the order it is enumerated, so the incoming sequence becomes the
        /// starting priority order.
        /// </summary>
        public ProcessToolCollection(ProcessGroup mountType, string groupName, IEnumerable<Tool> coreTools)
        {
            foreach (Tool tool in coreTools)
                Add(new ProcessTool(mountType, tool, groupName));
        }

        public event EventHandler OrderChanged;

        public void NotifyOrderChange()
        {
            OrderChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
