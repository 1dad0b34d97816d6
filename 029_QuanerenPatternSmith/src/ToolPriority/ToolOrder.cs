/*
 * Keeps the tool-priority view model in step with a tool collection source and a priority list
 * source. The group list is built lazily on first read of MountTypes, and each group sorts its
 * tools against the source's priority list. Tool added, removed and replaced events from the
 * source insert, drop or swap ProcessTool wrappers in the matching group. Adds and replaces also
 * append the new tool reference to the master priority list when it is missing and push that list
 * back through Update. GetToolReferencePriorityList turns the current on-screen order back into
 * tool references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.ToolPriority
{
    public class ToolOrder : ObservableObject
    {
        private readonly IToolCollectionSource _toolCollectionSource;
        private readonly IPriorityListSource _priorityListSource;

        private ObservableCollection<ProcessGroup> _mountTypes;

        public ToolOrder(IToolCollectionSource toolCollectionSource, IPriorityListSource priorityListSource)
        {
            // Construction fails when either source is missing, before any event handlers are
            // attached.
            if (toolCollectionSource == null || priorityListSource == null)
                throw new NullReferenceException("A required dependency was null.");

            _toolCollectionSource = toolCollectionSource;
            _toolCollectionSource.ToolAdded += ToolCollectionSource_ToolAdded;
            _toolCollectionSource.ToolRemoved += ToolCollectionSource_ToolRemoved;
            _toolCollectionSource.ToolReplaced += ToolCollectionSource_ToolReplaced;

            _priorityListSource = priorityListSource;
        }

        /// <summary>
        /// Returns the first group whose ProcessTypes contain the type, or null when none does.
        /// Reading MountTypes here builds the groups if the cache is empty.
        /// </summary>
        private ProcessGroup GetMountTypeContext(ProcessType processType)
        {
            return MountTypes.FirstOrDefault(p => p.ProcessTypes.Contains(processType));
        }

        /// <summary>
        /// Responds to a tool being added to the current recipe by: 1) updating the current priority order, and 2) adding the tool to the current mount type.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolCollectionSource_ToolAdded(object sender, ToolEventArgs e)
        {
            // For process types that support multiple mount points, the collection supplies the
            // reference with its index. Otherwise the reference uses index 0 for that process
            // type.
            var toolCollection = _toolCollectionSource.GetToolCollection();
            // Do NOT set Index = 0 - there are things in PatternSmith that depend on using the index
            var newlyAddedToolReference = ProcessTypeUtilities.SupportsMultiMountPoints(e.Tool.ProcessType) ? toolCollection.GetToolReference(e.Tool) : new ToolReference(e.Tool.ProcessType, 0);
                      
            var masterPriorityList = _priorityListSource.GetPriorityList();
            // The check relies on ToolReference equality, so an equal entry is not added twice.
            // The list is pushed through Update only when an entry was added.
            if (!masterPriorityList.Contents.Contains(newlyAddedToolReference))
            {
                masterPriorityList.Contents.Add(newlyAddedToolReference);

                // Push the new priority order to services
                _priorityListSource.Update(masterPriorityList);
                
            }

            // Every added tool must map to a group; an unmapped process type throws.
            var context = GetMountTypeContext(e.Tool.ProcessType);
            if (context == null)
                throw new NullReferenceException($"There is no mount type context for the process type: {e.Tool.ProcessType}");
  
            // Find the tool that has the same priority as the newly added toolReference.
            var existingPriority = context.Tools.Select(tool => new {tool, processType = tool.CoreTool.ProcessType})
                .Where(a => a.processType == newlyAddedToolReference.ProcessType).Select(a => new { a.tool, tools = toolCollection.Where(toolFromColl => toolFromColl.ProcessType == a.processType).ToList() }).Select(a => new Tuple<ProcessTool, int>(a.tool, a.tools.IndexOf(a.tool.CoreTool))).ToList().FirstOrDefault(t => t.Item2 == newlyAddedToolReference.Index);


            // Add the tool at a slot after this existing tool's slot.
            Application.Current?.Dispatcher?.Invoke(() =>
            {
                // existingPriority is the first group entry of the same process type whose
                // position among that type's tools in the collection equals the new reference's
                // Index. When one is found, the new wrapper goes right after it; for example, a
                // match at position 2 puts the new tool at 3. Otherwise the wrapper is appended.
                // The change runs through the application dispatcher, and nothing is added when
                // Application.Current is null.
                if (existingPriority == null)
                {
                    context.Tools.Add(new ProcessTool(context, e.Tool, context.GroupName));
                }
                else
                {
                    int indexOfExistingTool = context.Tools.IndexOf(existingPriority.Item1) + 1;
                    context.Tools.Insert(indexOfExistingTool, new ProcessTool(context, e.Tool, context.GroupName));
                }           
            });
        }

        private void ToolCollectionSource_ToolRemoved(object sender, ToolEventArgs e)
        {
            var context = GetMountTypeContext(e.Tool.ProcessType);
            if (context == null)
                throw new NullReferenceException($"There is no mount type context for the process type: {e.Tool.ProcessType}");

            // A wrapper matches when its core tool References the removed tool. When nothing
            // matches, the event is ignored; otherwise the wrapper leaves the group and is then
            // cleaned up.
            var existingTool = context.Tools.FirstOrDefault(t => t.CoreTool.References(e.Tool));
            if (existingTool == null) return;

            context.Tools.Remove(existingTool);
            existingTool.Cleanup();
        }

        private void ToolCollectionSource_ToolReplaced(object sender, ToolReplacedEventArgs e)
        {
            // The group is chosen by the new tool's process type, while the wrapper to swap is
            // found through the old tool.
            var context = GetMountTypeContext(e.NewTool.ProcessType);
            if (context == null)
                throw new NullReferenceException($"There is no mount type context for the process type: {e.NewTool.ProcessType}");

            var existingTool = context.Tools.FirstOrDefault(t => t.CoreTool.References(e.OldTool));
            if (existingTool == null) return;

            // The position is saved so the replacement can take the same slot and the priority
            // order stays the same.
            int indexOfExistingTool = context.Tools.IndexOf(existingTool);
            if (indexOfExistingTool == -1) return;

            // Reset the tool's priority.            
            var masterPriorityList = _priorityListSource.GetPriorityList();
            // The replacement reference is appended to the master list only when no equal entry
            // exists, and only then is the list pushed through Update.
            var existingPriorityInMasterPriorityList = masterPriorityList.Contents.FirstOrDefault(i => i.Equals(e.NewToolReference));
            if (existingPriorityInMasterPriorityList == null)
            {
                masterPriorityList.Contents.Add(e.NewToolReference);
                _priorityListSource.Update(masterPriorityList);
            }

            // The wrapper is removed and a new one is inserted at the saved index, for example
            // index 1 stays index 1. The new wrapper keeps the old wrapper's group name, and the
            // old wrapper is cleaned up last.
            context.Tools.Remove(existingTool);
            context.Tools.Insert(indexOfExistingTool, new ProcessTool(context, e.NewTool, existingTool.GroupName));
            existingTool.Cleanup();
        }

        #region Properties

        /// <summary>
        /// Builds the MountType collection.
        /// </summary>
        private IEnumerable<ProcessGroup> BuildMountTypes()
        {
            // Yields a single group, Markers, covering the Reference process type. Each
            // ProcessGroup reads the current tool collection and priority list when it is
            // constructed.
            yield return
                new ProcessGroup("Markers", "Markers", "markers_32.png", _toolCollectionSource, _priorityListSource,
                    ProcessType.Reference);
        }

        public ToolReferencePriorityList GetToolReferencePriorityList()
        {
            var tools = _toolCollectionSource.GetToolCollection();
            // Flattens every group's tools in display order. Each tool becomes a ToolReference
            // made of its process type and its position among the collection's tools of that type.
            // For example, the second Reference tool gives index 1, and a tool missing from the
            // collection gives -1 from IndexOf.
            var priorityList = MountTypes.SelectMany(mountType => mountType.Tools, (mountType, tool) => new { mountType, tool })
                .Select(a => new { a, processType = a.tool.CoreTool.ProcessType })
                .Select(a => new { a, tools = tools.Where(t => t.ProcessType == a.processType).ToList() })
                .Select(a => new {a, index = a.tools.IndexOf(a.a.a.tool.CoreTool) })
                .Select(a => new ToolReference(a.a.a.processType, a.index))
                .ToList();

            return new ToolReferencePriorityList(priorityList);
        }

        /// <summary>
        /// On first read this runs BuildMountTypes and caches the result. Later reads return the
        /// same collection until the cache is cleared.
        /// </summary>
        public ObservableCollection<ProcessGroup> MountTypes => _mountTypes ?? (_mountTypes = new ObservableCollection<ProcessGroup>(BuildMountTypes()));

        /// <summary>
        /// Resets the source's priority list, drops the cached groups and raises a change, so
        /// bindings read MountTypes again and rebuild the groups against the reset list.
        /// </summary>
        public void ResetToolPriority()
        {
            _priorityListSource.Reset();
            _mountTypes = null;
            RaisePropertyChanged(() => MountTypes);
        }
       
        /// <summary>
        /// Drops the cached groups without raising a change; they are rebuilt on the next read of
        /// MountTypes.
        /// </summary>
        public void ClearMountTypeCache()
        {
            _mountTypes = null;
        }
        #endregion
    }
}
