using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Presentation.Core.Data;
using Quaneren.PatternSmith.ToolPriority;

namespace Quaneren.PatternSmith.Toolbox
{
    /// <summary>
    /// The toolbox's groups of tools, one per process type, ordered by the shared priority list.
    /// The groups snapshot the tool collection when built; Invalidate drops them so the next read
    /// rebuilds them from the current tools.
    /// </summary>
    public class ToolboxGroups : ObservableObject
    {
        private readonly IToolCollectionSource _toolCollectionSource;
        private readonly IPriorityListSource _priorityListSource;

        private ReadOnlyCollection<ProcessGroup> _groups;

        public ToolboxGroups(IToolCollectionSource toolCollectionSource, IPriorityListSource priorityListSource)
        {
            _toolCollectionSource = toolCollectionSource ?? throw new ArgumentNullException(nameof(toolCollectionSource));
            _priorityListSource = priorityListSource ?? throw new ArgumentNullException(nameof(priorityListSource));
        }

        /// <summary>
        /// One group for each process type in the order the enum lists them; a group with no tools
        /// is left out.
        /// </summary>
        public ReadOnlyCollection<ProcessGroup> Groups => _groups ?? (_groups = Enum.GetValues(typeof(ProcessType)).Cast<ProcessType>()
            .Select(processType => new ProcessGroup(processType.ToString(), processType.ToString(), null, _toolCollectionSource, _priorityListSource, processType))
            .Where(group => group.Tools.Count > 0)
            .ToList().AsReadOnly());

        /// <summary>
        /// Called when tools were replaced or remapped, so the groups hold stale tools.
        /// </summary>
        public void Invalidate()
        {
            _groups = null;
            RaisePropertyChanged(() => Groups);
        }

        /// <summary>
        /// Refreshes every binding on the groups and re-evaluates the commands' CanExecute.
        /// </summary>
        public void RaisePropertiesAndCommands()
        {
            RaisePropertyChanged();
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
