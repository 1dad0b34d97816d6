using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.ToolPriority
{
    /// <summary>
    /// A proxy class used to create an ProcessType grouping for the ToolPriority UI.
    /// </summary>
    public class ProcessGroup : ObservableObject, IContextWithBindImage
    {
        /// <summary>
        /// Builds one display group from the current tool collection, ordered by the shared
        /// priority list. Only tools whose process type is among processTypes are included.
        /// </summary>
        public ProcessGroup(string name, string groupName, string imageName, IToolCollectionSource toolCollectionSource, IPriorityListSource priorityListSource, params ProcessType[] processTypes)
        {
            Name = name;
            GroupName = groupName;
            ImageName = imageName;
            // Copied so later changes to the params array cannot alter the group's process types.
            ProcessTypes = processTypes.ToList().AsReadOnly();

            var tools = toolCollectionSource.GetToolCollection();
            var priorityList = priorityListSource.GetPriorityList();

            // Create a ProcessTool list from the ProcessTypes and given to the constructor.
            var listToSort = tools.Where(tool => processTypes.Contains(tool.ProcessType)).Select(tool => new { tool, toolRef = tools.GetToolReference(tool) }).Select(a => new Tuple<Tool, ToolReference>(a.tool, a.toolRef)).ToList();

            //Order the list based on the global priority list
            var output = new List<Tool>();

            // Directly add shapes that exist ONLY ONCE
            // Don't bother going through the global shape sort if only one exists
            if (listToSort.Count == 1)
            {
                // A single tool needs no ordering, so the priority list is not scanned.
                output.Add(listToSort[0].Item1);
            }
            // Otherwise, actually run the sort
            else if (listToSort.Count > 1)
            {
                // Output follows priority-list order. A tool whose reference never appears in the
                // list is left out of the group entirely.
                foreach (var item in priorityList.Contents)  // Look through the global shape sort list
                {
                    // Entries that are not ToolReference are skipped.
                    var item2 = item as ToolReference;
                    if (item2 == null) continue;

                    for (var j = 0; j < listToSort.Count; j++)  // Look through the shape types that exist in this function
                    {
                        if (item2.Equals(listToSort[j].Item2))
                        {
                            output.Add(listToSort[j].Item1);
                            // Removing the match and stepping j back keeps the next element from
                            // being skipped, and stops one tool being added twice for duplicate
                            // list entries.
                            listToSort.RemoveAt(j);
                            j--;
                        }
                    }
                    // Stops scanning the rest of the shared list once every tool in this group has
                    // been placed.
                    if (listToSort.Count == 0) break;  //Exit when all types in this function have been added (and sorted) to the return list
                }
            }

            // Finally, create a tool priority collection for this group.
            Tools = new ProcessToolCollection(this, groupName, output);
            // Reordering changes every tool's position, so all Number bindings must be refreshed,
            // not just the moved one.
            Tools.OrderChanged += Tools_OrderChanged;
        }

        public event EventHandler ToolPriorityChanged;

        private void Tools_OrderChanged(object sender, EventArgs e)
        {
            // Forwarded with the collection as sender, not this group.
            ToolPriorityChanged?.Invoke(sender, e);

            foreach (var tool in Tools)
                tool.RaiseNumberChanged();
        }

        #region Properties

        /// <summary>
        /// The name of the MountType.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The mount type grouping name.
        /// </summary>
        public string GroupName { get; }

        /// <summary>
        /// The ProcessTypes associated with this grouping.
        /// </summary>
        public IReadOnlyCollection<ProcessType> ProcessTypes { get; }

        /// <summary>
        /// The name of the image to be displayed for the MountType group.
        /// </summary>
        public string ImageName { get; }

        /// <summary>
        /// The display width of the image provided for binding.
        /// </summary>
        public int ImageWidth => 16;

        /// <summary>
        /// The display height of the image provided for binding.
        /// </summary>
        public int ImageHeight => 16;

        /// <summary>
        /// The Tools associated with this MountType.
        /// </summary>
        public ProcessToolCollection Tools { get; }

        #endregion
    }
}
